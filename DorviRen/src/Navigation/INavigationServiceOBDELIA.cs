using System.Threading.Tasks;

namespace DorviRen.Navigation
{
    /// <summary>
    /// Page navigation by key, as the view models see it. Every key is configured once at start-up
    /// with the page type it opens.
    /// </summary>
    public interface INavigationServiceOBDELIA
    {
        #region Properties

        /// <summary>
        /// The key of the page on show, or null when the page on show was not opened by a key.
        /// </summary>
        string CurrentPageKey { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Creates the page configured for the key and shows it. A modal page opens over
        /// everything in its own navigation page, and later non-modal pages are pushed onto it.
        /// </summary>
        Task NavigateToAsync(string pageKey, bool isModalPage = false);

        /// <summary>
        /// Closes the given number of pages, the top one first. Each closed page's view model
        /// hears of it through OnPopAsync.
        /// </summary>
        Task GoBackXPagesAsync(int iNumberOfPages);

        #endregion
    }
}
