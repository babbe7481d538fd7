#pragma warning disable 1591

namespace ZenraDor.Droid {
    
    
    /// <summary>
    ///  Wrapper class for Xamarin.Android.Resource.Designer.ResourceDesigner
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
    public partial class Resource {
        
        public partial class Layout {
            
            // aapt resource value: 0x7F0B0000
            public const int Tabbar = 2131427328;
            
            // aapt resource value: 0x7F0B0001
            public const int Toolbar = 2131427329;
            
            static Layout() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Layout() {
            }
        }
        
        public partial class Style {
            
            static Style() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }
        }
    }
}
#pragma warning restore 1591
