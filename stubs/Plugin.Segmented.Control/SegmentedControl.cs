// Stand-in for the Plugin.Segmented.Control package (not served here): only the members DorviRen calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Plugin.Segmented.Control
{
    /// <summary>
    /// A row of segments, one button for each option in Children; tapping one makes it the
    /// SelectedSegment (two-way) and raises OnSegmentSelected with its index, the event
    /// DorviRen's pages handle as (object sender, ValueChangedEventArgs e).
    /// </summary>
    public class SegmentedControl : ContentView
    {
        #region Fields
        private readonly StackLayout stackSegments = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
        private readonly ObservableCollection<SegmentedControlOption> listOptions = new ObservableCollection<SegmentedControlOption>();
        #endregion

        #region Bindable properties
        public static readonly BindableProperty SelectedSegmentProperty =
            BindableProperty.Create(nameof(SelectedSegment), typeof(int), typeof(SegmentedControl), 0, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((SegmentedControl)bindable).OnSelectedSegmentChanged((int)newValue));
        #endregion

        #region Constructor
        public SegmentedControl()
        {
            listOptions.CollectionChanged += OnOptionsChanged;
            Content = stackSegments;
        }
        #endregion

        #region Properties and events
        /// <summary>
        /// Raised when another segment is chosen.
        /// </summary>
        public event EventHandler<Event.ValueChangedEventArgs> OnSegmentSelected;

        /// <summary>
        /// The segments, in order (they stand in the place of the view's own children).
        /// </summary>
        public new IList<SegmentedControlOption> Children => listOptions;

        /// <summary>
        /// Index of the chosen segment.
        /// </summary>
        public int SelectedSegment
        {
            get => (int)GetValue(SelectedSegmentProperty);
            set => SetValue(SelectedSegmentProperty, value);
        }
        #endregion

        #region Segments
        private void OnOptionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            stackSegments.Children.Clear();
            for (int iIndex = 0; iIndex < listOptions.Count; iIndex++)
            {
                int iSegment = iIndex;
                Button buttonSegment = new Button { BindingContext = listOptions[iIndex] };
                buttonSegment.SetBinding(Button.TextProperty, nameof(SegmentedControlOption.Text));
                buttonSegment.Clicked += (s, args) => SelectedSegment = iSegment;
                stackSegments.Children.Add(buttonSegment);
            }
        }

        private void OnSelectedSegmentChanged(int iNewValue)
        {
            OnSegmentSelected?.Invoke(this, new Event.ValueChangedEventArgs(iNewValue));
        }
        #endregion
    }
}
