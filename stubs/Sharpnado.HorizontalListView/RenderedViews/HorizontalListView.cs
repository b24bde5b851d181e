// Stand-in for the Sharpnado HorizontalListView package (not served here): only the members DorviRen calls and its XAML sets.
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Sharpnado.HorizontalListView.RenderedViews
{
    /// <summary>
    /// A scrolling list that makes one view from ItemTemplate for each item of ItemsSource
    /// (a ViewCell template gives its View), each ItemHeight high, side by side or one under
    /// the other as ListLayout says. It follows a collection that raises CollectionChanged,
    /// so items the app adds, removes or moves show at once. Dragging items to reorder them
    /// (EnableDragAndDrop) is the renderer's part; the setting is kept here for it.
    /// </summary>
    public class HorizontalListView : ContentView
    {
        #region Fields
        private readonly StackLayout stackItems = new StackLayout { Spacing = 0 };
        private readonly ScrollView scrollItems = new ScrollView();
        #endregion

        #region Bindable properties
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(HorizontalListView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((HorizontalListView)bindable).OnItemsSourceChanged((IEnumerable)oldValue, (IEnumerable)newValue));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(HorizontalListView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((HorizontalListView)bindable).BuildItems());

        public static readonly BindableProperty ItemHeightProperty =
            BindableProperty.Create(nameof(ItemHeight), typeof(int), typeof(HorizontalListView), 0,
                propertyChanged: (bindable, oldValue, newValue) => ((HorizontalListView)bindable).BuildItems());

        public static readonly BindableProperty ListLayoutProperty =
            BindableProperty.Create(nameof(ListLayout), typeof(HorizontalListViewLayout), typeof(HorizontalListView), HorizontalListViewLayout.Horizontal,
                propertyChanged: (bindable, oldValue, newValue) => ((HorizontalListView)bindable).ApplyLayout());

        public static readonly BindableProperty EnableDragAndDropProperty =
            BindableProperty.Create(nameof(EnableDragAndDrop), typeof(bool), typeof(HorizontalListView), false);
        #endregion

        #region Constructor
        public HorizontalListView()
        {
            scrollItems.Content = stackItems;
            Content = scrollItems;
            ApplyLayout();
        }
        #endregion

        #region Properties
        /// <summary>
        /// The items shown.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// The template each item's view is made from.
        /// </summary>
        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        /// <summary>
        /// Height of each item's view; 0 leaves it to the view.
        /// </summary>
        public int ItemHeight
        {
            get => (int)GetValue(ItemHeightProperty);
            set => SetValue(ItemHeightProperty, value);
        }

        /// <summary>
        /// Side by side (Horizontal) or one under the other (Vertical).
        /// </summary>
        public HorizontalListViewLayout ListLayout
        {
            get => (HorizontalListViewLayout)GetValue(ListLayoutProperty);
            set => SetValue(ListLayoutProperty, value);
        }

        /// <summary>
        /// True when the user may drag items to a new place in the list.
        /// </summary>
        public bool EnableDragAndDrop
        {
            get => (bool)GetValue(EnableDragAndDropProperty);
            set => SetValue(EnableDragAndDropProperty, value);
        }
        #endregion

        #region Items
        private void OnItemsSourceChanged(IEnumerable enumerableOld, IEnumerable enumerableNew)
        {
            if (enumerableOld is INotifyCollectionChanged notifyOld)
            {
                notifyOld.CollectionChanged -= OnItemsCollectionChanged;
            }
            if (enumerableNew is INotifyCollectionChanged notifyNew)
            {
                notifyNew.CollectionChanged += OnItemsCollectionChanged;
            }
            BuildItems();
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            BuildItems();
        }

        private void ApplyLayout()
        {
            bool bVertical = ListLayout == HorizontalListViewLayout.Vertical;
            stackItems.Orientation = bVertical ? StackOrientation.Vertical : StackOrientation.Horizontal;
            scrollItems.Orientation = bVertical ? ScrollOrientation.Vertical : ScrollOrientation.Horizontal;
        }

        /// <summary>
        /// Makes one view for each item, in the collection's order.
        /// </summary>
        private void BuildItems()
        {
            stackItems.Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
            {
                return;
            }
            int iCount = 0;
            foreach (object objItem in ItemsSource)
            {
                View viewItem = CreateItemView(objItem);
                if (viewItem != null)
                {
                    stackItems.Children.Add(viewItem);
                    iCount++;
                }
            }
            Initializer.Log(iCount + " items laid out");
        }

        private View CreateItemView(object objItem)
        {
            DataTemplate template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(objItem, this) : ItemTemplate;
            object objContent = template.CreateContent();
            View viewItem = objContent as View;
            if (objContent is ViewCell viewCell)
            {
                viewItem = viewCell.View;
                viewCell.View = null;
            }
            if (viewItem == null)
            {
                return null;
            }
            viewItem.BindingContext = objItem;
            if (ItemHeight > 0)
            {
                viewItem.HeightRequest = ItemHeight;
            }
            return viewItem;
        }
        #endregion
    }
}
