// Stand-in for the Plugin.InputKit package (not served here): only the members DorviRen's XAML sets.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Plugin.InputKit.Shared;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    /// <summary>
    /// A grid of choices, one for each item of ItemsSource, laid out ColumnNumber to a row.
    /// Each choice is a check mark and the item's text (ItemDisplayBinding applied to the
    /// item); tapping a choice or checking its mark makes it the selected one, and
    /// SelectedIndex (two-way) follows. ColumnSpacing and RowSpacing are the Grid's own.
    /// </summary>
    public class SelectionView : Grid
    {
        #region Fields
        private readonly List<CheckBox> listCheckBoxes = new List<CheckBox>();
        private BindingBase bindingItemDisplay;
        private bool bUpdatingChecks;
        #endregion

        #region Bindable properties
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(SelectionView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((SelectionView)bindable).OnItemsSourceChanged((IList)oldValue, (IList)newValue));

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SelectionView), -1, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((SelectionView)bindable).UpdateChecks());

        public static readonly BindableProperty SelectionTypeProperty =
            BindableProperty.Create(nameof(SelectionType), typeof(SelectionType), typeof(SelectionView), SelectionType.RadioButton);

        public static readonly BindableProperty ColumnNumberProperty =
            BindableProperty.Create(nameof(ColumnNumber), typeof(int), typeof(SelectionView), 1,
                propertyChanged: (bindable, oldValue, newValue) => ((SelectionView)bindable).BuildChoices());
        #endregion

        #region Properties
        /// <summary>
        /// The items to choose from; a collection that raises CollectionChanged is followed.
        /// </summary>
        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// Index of the chosen item in ItemsSource, -1 for none.
        /// </summary>
        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        /// <summary>
        /// How the choices behave (only one at a time for RadioButton).
        /// </summary>
        public SelectionType SelectionType
        {
            get => (SelectionType)GetValue(SelectionTypeProperty);
            set => SetValue(SelectionTypeProperty, value);
        }

        /// <summary>
        /// Number of choices to a row.
        /// </summary>
        public int ColumnNumber
        {
            get => (int)GetValue(ColumnNumberProperty);
            set => SetValue(ColumnNumberProperty, value);
        }

        /// <summary>
        /// The binding that gives an item's text (the item itself when null). A plain property,
        /// so "{Binding .}" in XAML hands the binding over instead of binding this property.
        /// </summary>
        public BindingBase ItemDisplayBinding
        {
            get => bindingItemDisplay;
            set
            {
                bindingItemDisplay = value;
                BuildChoices();
            }
        }
        #endregion

        #region Choices
        private void OnItemsSourceChanged(IList listOld, IList listNew)
        {
            if (listOld is INotifyCollectionChanged notifyOld)
            {
                notifyOld.CollectionChanged -= OnItemsCollectionChanged;
            }
            if (listNew is INotifyCollectionChanged notifyNew)
            {
                notifyNew.CollectionChanged += OnItemsCollectionChanged;
            }
            BuildChoices();
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            BuildChoices();
        }

        /// <summary>
        /// Lays out one choice for each item, ColumnNumber to a row, and marks the selected one.
        /// </summary>
        private void BuildChoices()
        {
            Children.Clear();
            ColumnDefinitions.Clear();
            RowDefinitions.Clear();
            listCheckBoxes.Clear();

            int iColumns = ColumnNumber > 0 ? ColumnNumber : 1;
            for (int iColumn = 0; iColumn < iColumns; iColumn++)
            {
                ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            }

            IList listItems = ItemsSource;
            if (listItems == null)
            {
                return;
            }
            for (int iIndex = 0; iIndex < listItems.Count; iIndex++)
            {
                if (iIndex % iColumns == 0)
                {
                    RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                }
                Children.Add(CreateChoice(listItems[iIndex], iIndex), iIndex % iColumns, iIndex / iColumns);
            }
            UpdateChecks();
        }

        /// <summary>
        /// One choice: a check mark and the item's text; a tap on either chooses the item.
        /// </summary>
        private View CreateChoice(object objItem, int iIndex)
        {
            CheckBox checkBox = new CheckBox();
            checkBox.CheckedChanged += (sender, e) => OnCheckedChanged(iIndex, e.Value);
            listCheckBoxes.Add(checkBox);

            Label label = new Label { VerticalTextAlignment = TextAlignment.Center };
            label.SetBinding(Label.TextProperty, CopyBinding(bindingItemDisplay));

            StackLayout stackChoice = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BindingContext = objItem,
                Children = { checkBox, label }
            };
            TapGestureRecognizer tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += (sender, e) => SelectedIndex = iIndex;
            stackChoice.GestureRecognizers.Add(tapGesture);
            return stackChoice;
        }

        /// <summary>
        /// Checking a mark chooses its item; a radio mark can't be cleared by itself, only by
        /// choosing another item.
        /// </summary>
        private void OnCheckedChanged(int iIndex, bool bChecked)
        {
            if (bUpdatingChecks)
            {
                return;
            }
            if (bChecked)
            {
                SelectedIndex = iIndex;
            }
            UpdateChecks();
        }

        private void UpdateChecks()
        {
            bUpdatingChecks = true;
            for (int iIndex = 0; iIndex < listCheckBoxes.Count; iIndex++)
            {
                listCheckBoxes[iIndex].IsChecked = iIndex == SelectedIndex;
            }
            bUpdatingChecks = false;
        }

        /// <summary>
        /// A fresh copy of the display binding for each choice (a binding serves one target).
        /// </summary>
        private static BindingBase CopyBinding(BindingBase bindingDisplay)
        {
            if (bindingDisplay is Binding binding)
            {
                return new Binding(binding.Path, BindingMode.OneWay, binding.Converter, binding.ConverterParameter, binding.StringFormat, binding.Source);
            }
            return bindingDisplay ?? new Binding(".");
        }
        #endregion
    }
}
