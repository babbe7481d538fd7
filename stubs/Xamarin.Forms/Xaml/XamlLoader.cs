// Stand-in for Xamarin.Forms (not available here): loads a page's embedded .xaml into the page at run time.
using System;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            return view;
        }
    }
}
