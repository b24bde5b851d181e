// Stand-in for the Rg.Plugins.Popup package (not served here): only the members DorviRen calls.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    /// <summary>
    /// Keeps the stack of open popups. A page is put on or taken off the stack at once, then shown
    /// or closed on the main thread; the phone's screen shows the top page of
    /// <see cref="PopupStack"/> above the application's pages.
    /// </summary>
    public class PopupNavigation : IPopupNavigation
    {
        #region Fields

        private readonly object lockStack = new object();
        private readonly List<PopupPage> listPopupStack = new List<PopupPage>();

        #endregion

        #region Public Properties

        /// <summary>
        /// The one popup navigation of the application.
        /// </summary>
        public static IPopupNavigation Instance { get; } = new PopupNavigation();

        /// <summary>
        /// A copy of the stack, the bottom popup first and the top one last.
        /// </summary>
        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (lockStack)
                {
                    return listPopupStack.ToArray();
                }
            }
        }

        #endregion

        #region Public Methods

        public async Task PushAsync(PopupPage page, bool animate = true)
        {
            lock (lockStack)
            {
                if (listPopupStack.Contains(page))
                {
                    throw new InvalidOperationException("The page is already on the popup stack.");
                }

                listPopupStack.Add(page);
            }

            // Shown within the application, so its resources and DynamicResource keys resolve.
            if (page.Parent == null && Application.Current != null)
            {
                page.Parent = Application.Current;
            }

            await Device.InvokeOnMainThreadAsync(() => page.ShowAsync(animate));
        }

        public async Task PopAsync(bool animate = true)
        {
            PopupPage page = TakeTopPage();

            if (page == null)
            {
                throw new IndexOutOfRangeException("No page in the popup stack.");
            }

            await Device.InvokeOnMainThreadAsync(() => page.CloseAsync(animate));
        }

        public async Task PopAllAsync(bool animate = true)
        {
            PopupPage page = TakeTopPage();

            if (page == null)
            {
                throw new IndexOutOfRangeException("No page in the popup stack.");
            }

            while (page != null)
            {
                await Device.InvokeOnMainThreadAsync(() => page.CloseAsync(animate));
                page = TakeTopPage();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Takes the top page off the stack; null when the stack is empty.
        /// </summary>
        private PopupPage TakeTopPage()
        {
            lock (lockStack)
            {
                if (listPopupStack.Count == 0)
                {
                    return null;
                }

                PopupPage page = listPopupStack[listPopupStack.Count - 1];
                listPopupStack.RemoveAt(listPopupStack.Count - 1);
                return page;
            }
        }

        #endregion
    }
}
