using DorviRen.Pages;
using DorviRen.ViewModels;
using Xamarin.Forms;

namespace DorviRen.Navigation
{
    /// <summary>
    /// The navigation page the app runs in: the root one, and one around each modal page. A page
    /// popped from it tells its view model through OnPopAsync, and a page that turns
    /// EnableBackButtonOverride on gets the back button for its own CustomBackButtonAction.
    /// </summary>
    public class NavigationPageOBDELIA : NavigationPage
    {
        #region Constructors

        public NavigationPageOBDELIA(Page root) : base(root)
        {
            Popped += OnPagePopped;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The back button on a page with EnableBackButtonOverride runs the page's own action
        /// (its view model decides whether and how to go back); any other page goes back as usual.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage is BaseContentPage contentPage && contentPage.EnableBackButtonOverride)
            {
                contentPage.CustomBackButtonAction.Invoke();
                return true;
            }

            if (CurrentPage is BaseTabbedPage tabbedPage && tabbedPage.EnableBackButtonOverride)
            {
                tabbedPage.CustomBackButtonAction.Invoke();
                return true;
            }

            if (CurrentPage is BaseCarouselPage carouselPage && carouselPage.EnableBackButtonOverride)
            {
                carouselPage.CustomBackButtonAction.Invoke();
                return true;
            }

            return base.OnBackButtonPressed();
        }

        #endregion

        #region Internal / Private Methods

        /// <summary>
        /// Tells the view model of a page that has left the stack.
        /// </summary>
        internal static void NotifyPopped(Page page)
        {
            (page?.BindingContext as BaseViewModel)?.OnPopAsync(page);
        }

        private void OnPagePopped(object sender, NavigationEventArgs e)
        {
            NotifyPopped(e.Page);
        }

        #endregion
    }
}
