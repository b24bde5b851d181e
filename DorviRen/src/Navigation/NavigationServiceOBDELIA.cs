using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DorviRen.Navigation
{
    /// <summary>
    /// Opens pages by key on the root NavigationPageOBDELIA. A modal page is wrapped in its own
    /// NavigationPageOBDELIA, so its toolbar shows and the non-modal pages opened from it stack on
    /// top of it; going back closes the pages of the top modal first, then the modal itself.
    /// </summary>
    public class NavigationServiceOBDELIA : INavigationServiceOBDELIA
    {
        #region Private Variables

        /// <summary>
        /// Page type for each configured key.
        /// </summary>
        private readonly Dictionary<string, Type> _dictPagesByKey = new Dictionary<string, Type>();

        private NavigationPageOBDELIA _rootPage;

        #endregion

        #region Constructors

        public NavigationServiceOBDELIA()
        {
        }

        #endregion

        #region Public Properties

        public string CurrentPageKey
        {
            get
            {
                Page currentPage = CurrentNavigationPage?.CurrentPage;

                if (currentPage == null)
                {
                    return null;
                }

                lock (_dictPagesByKey)
                {
                    return _dictPagesByKey.FirstOrDefault(pair => pair.Value == currentPage.GetType()).Key;
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Maps a key to the page type it opens; configuring a key again replaces its type.
        /// </summary>
        public void Configure(string pageKey, Type pageType)
        {
            lock (_dictPagesByKey)
            {
                _dictPagesByKey[pageKey] = pageType;
            }
        }

        /// <summary>
        /// Takes the root navigation page that the pages are pushed onto. Modal pages closed by any
        /// means are reported to their view models from here.
        /// </summary>
        public void Initialize(NavigationPageOBDELIA rootPage)
        {
            _rootPage = rootPage;

            if (Application.Current != null)
            {
                Application.Current.ModalPopped -= OnModalPopped;
                Application.Current.ModalPopped += OnModalPopped;
            }
        }

        public async Task NavigateToAsync(string pageKey, bool isModalPage = false)
        {
            Type pageType;

            lock (_dictPagesByKey)
            {
                if (!_dictPagesByKey.TryGetValue(pageKey, out pageType))
                {
                    throw new ArgumentException(string.Format("No such page: {0}. Did you forget to call NavigationService.Configure?", pageKey), nameof(pageKey));
                }
            }

            Page page = (Page)Activator.CreateInstance(pageType);

            if (isModalPage)
            {
                NavigationPageOBDELIA modalPage = new NavigationPageOBDELIA(page)
                {
                    BarBackgroundColor = _rootPage.BarBackgroundColor,
                    BarTextColor = _rootPage.BarTextColor
                };

                await _rootPage.Navigation.PushModalAsync(modalPage);
            }
            else
            {
                await CurrentNavigationPage.PushAsync(page);
            }
        }

        public async Task GoBackXPagesAsync(int iNumberOfPages)
        {
            for (int iPage = 0; iPage < iNumberOfPages; iPage++)
            {
                NavigationPage navigationPage = CurrentNavigationPage;

                if (navigationPage.Navigation.NavigationStack.Count > 1)
                {
                    // The navigation page tells the popped page's view model (Popped event).
                    await navigationPage.PopAsync();
                }
                else if (_rootPage.Navigation.ModalStack.Count > 0)
                {
                    // Application.ModalPopped tells the view model (OnModalPopped).
                    await _rootPage.Navigation.PopModalAsync();
                }
                else
                {
                    // Only the root page is left.
                    break;
                }
            }
        }

        #endregion

        #region Internal / Private Methods

        /// <summary>
        /// The navigation page on show: the top modal one, else the root.
        /// </summary>
        private NavigationPage CurrentNavigationPage
        {
            get
            {
                if (_rootPage == null)
                {
                    return null;
                }

                return _rootPage.Navigation.ModalStack.LastOrDefault() as NavigationPage ?? _rootPage;
            }
        }

        /// <summary>
        /// A closed modal takes all the pages stacked in it along; each view model is told, the top
        /// page first.
        /// </summary>
        private void OnModalPopped(object sender, ModalPoppedEventArgs e)
        {
            if (e.Modal is NavigationPage navigationPage)
            {
                foreach (Page page in navigationPage.Navigation.NavigationStack.Reverse())
                {
                    NavigationPageOBDELIA.NotifyPopped(page);
                }
            }
            else
            {
                NavigationPageOBDELIA.NotifyPopped(e.Modal);
            }
        }

        #endregion
    }
}
