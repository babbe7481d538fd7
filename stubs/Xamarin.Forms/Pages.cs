// Stand-in for Xamarin.Forms (not available here): Application, Page, ContentPage, NavigationPage and
// INavigation: the page stack and the application's modal stack, OnAppearing/OnDisappearing as pages come
// and go, the back button, and DisplayAlert (recorded in Internals.Alerts until the user answers).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    #region Application

    /// <summary>
    /// The application: Current, MainPage, the modal stack, and the start/sleep/resume calls of the platform.
    /// </summary>
    public class Application : Element
    {
        #region Fields

        private static Application s_current;
        private Page _mainPage;
        internal readonly List<Page> ModalStack = new List<Page>();

        #endregion

        public Application()
        {
            s_current = this;
        }

        #region Properties

        public static Application Current
        {
            get { return s_current; }
            set { s_current = value; }
        }

        /// <summary>
        /// The root page; the one set disappears and the new one appears.
        /// </summary>
        public Page MainPage
        {
            get { return _mainPage; }
            // A null value is accepted here and simply clears the root page, whereas Xamarin.Forms
            // throws ArgumentNullException for null.
            set
            {
                if (_mainPage == value)
                {
                    return;
                }
                var oldPage = _mainPage;
                if (oldPage != null)
                {
                    oldPage.SendDisappearing();
                    oldPage.Parent = null;
                }
                _mainPage = value;
                if (_mainPage != null)
                {
                    _mainPage.Parent = this;
                    if (ModalStack.Count == 0)
                    {
                        _mainPage.SendAppearing();
                    }
                }
                OnPropertyChanged();
            }
        }

        #endregion

        #region Life cycle

        protected virtual void OnStart()
        {
        }

        protected virtual void OnSleep()
        {
        }

        protected virtual void OnResume()
        {
        }

        /// <summary>
        /// What the platform calls when the application starts.
        /// </summary>
        public void SendStart()
        {
            OnStart();
        }

        /// <summary>
        /// What the platform calls when the application goes to the background.
        /// </summary>
        public void SendSleep()
        {
            OnSleep();
        }

        /// <summary>
        /// What the platform calls when the application comes back.
        /// </summary>
        public void SendResume()
        {
            OnResume();
        }

        #endregion

        #region Modal stack

        /// <summary>
        /// The page on top: the last modal page, else MainPage.
        /// </summary>
        internal Page TopPage
        {
            get { return ModalStack.Count > 0 ? ModalStack[ModalStack.Count - 1] : _mainPage; }
        }

        internal Task PushModalAsync(Page page)
        {
            TopPage?.SendDisappearing();
            ModalStack.Add(page);
            page.Parent = this;
            page.SendAppearing();
            return Task.CompletedTask;
        }

        internal Task<Page> PopModalAsync()
        {
            if (ModalStack.Count == 0)
            {
                throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            }
            var page = ModalStack[ModalStack.Count - 1];
            page.SendDisappearing();
            ModalStack.RemoveAt(ModalStack.Count - 1);
            page.Parent = null;
            TopPage?.SendAppearing();
            return Task.FromResult(page);
        }

        #endregion
    }

    #endregion

    #region Navigation

    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        IReadOnlyList<Page> ModalStack { get; }
        void InsertPageBefore(Page page, Page before);
        void RemovePage(Page page);
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
    }

    /// <summary>
    /// The navigation of a page: the stack of its NavigationPage (if any) and the application's modal stack.
    /// </summary>
    internal sealed class NavigationProxy : INavigation
    {
        private readonly Page _page;

        public NavigationProxy(Page page)
        {
            _page = page;
        }

        private NavigationPage Owner
        {
            get
            {
                for (Element e = _page; e != null; e = e.Parent)
                {
                    var navigationPage = e as NavigationPage;
                    if (navigationPage != null)
                    {
                        return navigationPage;
                    }
                }
                return null;
            }
        }

        private NavigationPage RequireOwner()
        {
            var owner = Owner;
            if (owner == null)
            {
                throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
            }
            return owner;
        }

        private static Application App
        {
            get { return Application.Current; }
        }

        public IReadOnlyList<Page> NavigationStack { get { return Owner?.Stack.ToList() ?? new List<Page>(); } }
        public IReadOnlyList<Page> ModalStack { get { return App?.ModalStack.ToList() ?? new List<Page>(); } }
        public void InsertPageBefore(Page page, Page before) { RequireOwner().InsertPageBefore(page, before); }
        public void RemovePage(Page page) { RequireOwner().RemovePage(page); }
        public Task PushAsync(Page page) { return RequireOwner().PushAsync(page); }
        /// <summary>
        /// Every overload that takes animated drops the flag, so navigation and modal changes take
        /// effect at once and the returned task is already complete.
        /// </summary>
        public Task PushAsync(Page page, bool animated) { return PushAsync(page); }
        public Task<Page> PopAsync() { return RequireOwner().PopAsync(); }
        public Task<Page> PopAsync(bool animated) { return PopAsync(); }
        public Task PopToRootAsync() { return RequireOwner().PopToRootAsync(); }
        public Task PopToRootAsync(bool animated) { return PopToRootAsync(); }
        public Task PushModalAsync(Page page) { return App.PushModalAsync(page); }
        public Task PushModalAsync(Page page, bool animated) { return PushModalAsync(page); }
        public Task<Page> PopModalAsync() { return App.PopModalAsync(); }
        public Task<Page> PopModalAsync(bool animated) { return PopModalAsync(); }
    }

    #endregion

    #region Pages

    /// <summary>
    /// A page: title, padding, navigation, appearing/disappearing, back button, alerts.
    /// </summary>
    public class Page : VisualElement
    {
        #region Fields

        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(Page), null);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create("Padding", typeof(Thickness), typeof(Page), default(Thickness));

        private bool _hasAppeared;

        #endregion

        public Page()
        {
            Navigation = new NavigationProxy(this);
        }

        #region Properties

        public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }

        public INavigation Navigation { get; private set; }

        /// <summary>
        /// True between SendAppearing and SendDisappearing (the page is shown).
        /// </summary>
        internal bool HasAppeared { get { return _hasAppeared; } }

        #endregion

        #region Events

        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        #endregion

        #region Life cycle

        protected virtual void OnAppearing()
        {
        }

        protected virtual void OnDisappearing()
        {
        }

        /// <summary>
        /// True when the page handles the back button itself; a modal page pops by default.
        /// </summary>
        protected virtual bool OnBackButtonPressed()
        {
            var app = Parent as Application;
            if (app != null && app.ModalStack.Contains(this))
            {
                app.PopModalAsync();
                return true;
            }
            return false;
        }

        public void SendAppearing()
        {
            if (_hasAppeared)
            {
                return;
            }
            _hasAppeared = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
            (this as NavigationPage)?.CurrentPage?.SendAppearing();
        }

        public void SendDisappearing()
        {
            if (!_hasAppeared)
            {
                return;
            }
            _hasAppeared = false;
            (this as NavigationPage)?.CurrentPage?.SendDisappearing();
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// What the platform calls when the user presses the back button; false when the page did not handle it.
        /// </summary>
        public bool SendBackButtonPressed()
        {
            return OnBackButtonPressed();
        }

        #endregion

        #region Alerts

        public Task DisplayAlert(string title, string message, string cancel)
        {
            return DisplayAlert(title, message, null, cancel);
        }

        /// <summary>
        /// Shows an alert and waits until the user answers it (true for accept).
        /// </summary>
        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            return Internals.Alerts.Open(this, title, message, accept, cancel);
        }

        #endregion
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create("Content", typeof(View), typeof(ContentPage), null,
            propertyChanged: (b, o, n) => Layout.Reparent((Element)b, (Element)o, (Element)n));

        public View Content
        {
            get { return (View)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }
    }

    /// <summary>
    /// A stack of pages with a title bar; forwards the back button to its current page and pops when it is not handled.
    /// </summary>
    public class NavigationPage : Page
    {
        #region Attached properties

        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty HasBackButtonProperty = BindableProperty.CreateAttached("HasBackButton", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty TitleViewProperty = BindableProperty.CreateAttached("TitleView", typeof(View), typeof(NavigationPage), null,
            propertyChanged: (b, o, n) => Layout.Reparent(b as Element, (Element)o, (Element)n));

        public static bool GetHasNavigationBar(BindableObject page) { return (bool)page.GetValue(HasNavigationBarProperty); }
        public static void SetHasNavigationBar(BindableObject page, bool value) { page.SetValue(HasNavigationBarProperty, value); }
        public static bool GetHasBackButton(Page page) { return (bool)page.GetValue(HasBackButtonProperty); }
        public static void SetHasBackButton(Page page, bool value) { page.SetValue(HasBackButtonProperty, value); }
        public static View GetTitleView(BindableObject bindable) { return (View)bindable.GetValue(TitleViewProperty); }
        public static void SetTitleView(BindableObject bindable, View value) { bindable.SetValue(TitleViewProperty, value); }

        #endregion

        internal readonly List<Page> Stack = new List<Page>();

        #region Constructors

        public NavigationPage()
        {
        }

        public NavigationPage(Page root)
        {
            Stack.Add(root);
            root.Parent = this;
        }

        #endregion

        #region Properties

        public Page CurrentPage { get { return Stack.Count > 0 ? Stack[Stack.Count - 1] : null; } }
        public Page RootPage { get { return Stack.Count > 0 ? Stack[0] : null; } }
        public int StackDepth { get { return Stack.Count; } }

        #endregion

        #region Stack

        public Task PushAsync(Page page)
        {
            var previous = CurrentPage;
            if (HasAppeared)
            {
                previous?.SendDisappearing();
            }
            Stack.Add(page);
            page.Parent = this;
            OnPropertyChanged(nameof(CurrentPage));
            if (HasAppeared)
            {
                page.SendAppearing();
            }
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync()
        {
            if (Stack.Count <= 1)
            {
                return Task.FromResult<Page>(null);
            }
            var page = CurrentPage;
            if (HasAppeared)
            {
                page.SendDisappearing();
            }
            Stack.RemoveAt(Stack.Count - 1);
            page.Parent = null;
            OnPropertyChanged(nameof(CurrentPage));
            if (HasAppeared)
            {
                CurrentPage.SendAppearing();
            }
            return Task.FromResult(page);
        }

        public Task PopToRootAsync()
        {
            if (Stack.Count <= 1)
            {
                return Task.CompletedTask;
            }
            if (HasAppeared)
            {
                CurrentPage.SendDisappearing();
            }
            foreach (var page in Stack.Skip(1).ToList())
            {
                Stack.Remove(page);
                page.Parent = null;
            }
            OnPropertyChanged(nameof(CurrentPage));
            if (HasAppeared)
            {
                CurrentPage.SendAppearing();
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Only a before page that is not in the stack is rejected here. Xamarin.Forms also throws
        /// ArgumentException when page is already in the navigation stack, which this stub would
        /// insert a second time.
        /// </summary>
        internal void InsertPageBefore(Page page, Page before)
        {
            int index = Stack.IndexOf(before);
            if (index < 0)
            {
                throw new ArgumentException("before must be a child of the NavigationPage", "before");
            }
            Stack.Insert(index, page);
            page.Parent = this;
        }

        /// <summary>
        /// When page is both the root and the current page, PopAsync returns without popping, so
        /// the call is silently ignored. Xamarin.Forms throws InvalidOperationException in that
        /// case.
        /// </summary>
        internal void RemovePage(Page page)
        {
            if (page == CurrentPage)
            {
                PopAsync();
                return;
            }
            if (Stack.Remove(page))
            {
                page.Parent = null;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed())
            {
                return true;
            }
            if (StackDepth > 1)
            {
                PopAsync();
                return true;
            }
            return base.OnBackButtonPressed();
        }

        #endregion
    }

    #endregion
}
