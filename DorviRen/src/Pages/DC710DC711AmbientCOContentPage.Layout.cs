/*
 * Builds the ambient CO page entirely in code instead of XAML, as a nine-row main grid holding a
 * header, a title, the readings area and a button grid. Almost every text, size, margin, colour,
 * enabled state and command is bound by property name to the page's BindingContext, which this
 * code never sets. Static colours and styles come through GetStaticResource, which looks in the
 * page's own dictionary and then in the application's. InitializeComponent must replace Resources
 * and register the converter before any binding that reads it from the dictionary.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;

using DorviRen.ViewModels;
using DorviRen.Utilities;
using DorviRen.Converters;
using DorviRen.Resources.CustomRenderers;

namespace DorviRen.Pages
{
    public partial class DC710DC711AmbientCOContentPage : BaseContentPage
    {
        #region PRIVATE VARIABLES
        private bool bIsDeviceDisplayUpdateDetailsOK = false;
        private bool bCountdownDisplayExpired = false;
        #endregion

        #region PUBLIC VARIABLES
        public CustomPicker TimerPicker { get; set; } = new CustomPicker();
        #endregion

        #region Private Methods
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("dropDownIndexToPlusOneInt", new DropDownIndexToPlusOneInt());

            SetValue(EnableBackButtonOverrideProperty, true);
            this.SetBinding(TitleProperty, "sAmbientCOTabHeading");
            if (Device.RuntimePlatform == Device.iOS)
            {
                Icon = "TabIcon.png";
            }

            Grid mainGrid = new Grid { BackgroundColor = (Color)GetStaticResource("OBDELIABackGroundColor") };
            mainGrid.SetBinding(Xamarin.Forms.Layout.PaddingProperty, "paddingMainGrid");
            AddRows(mainGrid,
                new GridLength(2),
                GridLength.Auto,
                new GridLength(2),
                GridLength.Auto,
                new GridLength(0.05, GridUnitType.Star),
                GridLength.Star,
                new GridLength(0.05, GridUnitType.Star),
                new GridLength(2),
                GridLength.Auto);

            AddToGrid(mainGrid, CreateSeparator(LayoutOptions.Start), 0);

            // Header with date, battery and calibration details
            Grid headerGrid = new Grid();
            AddRows(headerGrid, GridLength.Auto, GridLength.Auto);
            AddColumns(headerGrid, GridLength.Auto, GridLength.Star, GridLength.Auto, GridLength.Star);

            Label dateTimeLabel = CreateBoldLabel("sDateTime", "iHeaderLabelFontSize", LayoutOptions.Center, LayoutOptions.Center);
            dateTimeLabel.TextColor = Color.Black;
            AddToGrid(headerGrid, dateTimeLabel, 0, 0, 2);

            Label batteryLabel = CreateBoldLabel("sBatteryLabel", "iHeaderLabelFontSize", LayoutOptions.Center, LayoutOptions.Center);
            batteryLabel.TextColor = Color.Black;
            AddToGrid(headerGrid, batteryLabel, 0, 2);

            Label batteryPercentageLabel = CreateBoldLabel("sBatteryPercentage", "iHeaderLabelFontSize", LayoutOptions.Center, LayoutOptions.Center);
            batteryPercentageLabel.SetBinding(Label.TextColorProperty, "ColorBatteryPercentage");
            AddToGrid(headerGrid, batteryPercentageLabel, 0, 3);

            Label lastCalibrationLabel = CreateBoldLabel("sLastCalibrationLabel", "iHeaderLabelFontSize", LayoutOptions.Center, LayoutOptions.Start);
            lastCalibrationLabel.TextColor = Color.Black;
            AddToGrid(headerGrid, lastCalibrationLabel, 1, 0);

            Label lastCalibrationDateLabel = CreateBoldLabel("sLastCalibrationDate", "iHeaderLabelFontSize", LayoutOptions.Center, LayoutOptions.Center);
            lastCalibrationDateLabel.TextColor = Color.Black;
            AddToGrid(headerGrid, lastCalibrationDateLabel, 1, 1);

            Label nextCalibrationLabel = CreateBoldLabel("sNextCalibrationLabel", "iHeaderLabelFontSize", LayoutOptions.Center, LayoutOptions.Start);
            nextCalibrationLabel.TextColor = Color.Black;
            AddToGrid(headerGrid, nextCalibrationLabel, 1, 2);

            Label nextCalibrationDateLabel = CreateBoldLabel("sNextCalibrationDate", "iHeaderLabelFontSize", LayoutOptions.Center, LayoutOptions.Center);
            nextCalibrationDateLabel.SetBinding(Label.TextColorProperty, "CalDueDateValueTextColor");
            nextCalibrationDateLabel.SetBinding(VisualElement.BackgroundColorProperty, "CalDueDateValueBkColor");
            AddToGrid(headerGrid, nextCalibrationDateLabel, 1, 3);

            AddToGrid(mainGrid, headerGrid, 1);

            AddToGrid(mainGrid, CreateSeparator(LayoutOptions.Start), 2);

            Label headingLabel = CreateBoldLabel("sAmbientCOTabHeading", "iAmbientCOTitleFontSize", LayoutOptions.FillAndExpand, LayoutOptions.FillAndExpand);
            headingLabel.TextColor = Color.Black;
            headingLabel.HorizontalTextAlignment = TextAlignment.Center;
            headingLabel.VerticalTextAlignment = TextAlignment.Center;
            AddToGrid(mainGrid, headingLabel, 3);

            // Readings, timer selection and countdown
            Grid readingsGrid = new Grid();
            AddRows(readingsGrid, GridLength.Star, GridLength.Auto, GridLength.Star, GridLength.Star, GridLength.Star);
            AddColumns(readingsGrid, GridLength.Star, GridLength.Star, GridLength.Star);

            Frame liveFrame = CreateReadingFrame(CreateReadingLabel("marginCO2Reading", "sCOReadingCurrentUnits", "iAmbientCOReadingFontSize"));
            liveFrame.SetBinding(VisualElement.BackgroundColorProperty, "LiveAmbientCOBackgroundColor");
            AddToGrid(readingsGrid, liveFrame, 0, 0, 3);

            Label minTitleLabel = CreateBoldLabel("sMinTitle", "iMinMaxAverageFontSize", LayoutOptions.Center, LayoutOptions.Center);
            minTitleLabel.TextColor = Color.Black;
            AddToGrid(readingsGrid, minTitleLabel, 1, 0);

            Label maxTitleLabel = CreateBoldLabel("sMaxTitle", "iMinMaxAverageFontSize", LayoutOptions.Center, LayoutOptions.Center);
            maxTitleLabel.TextColor = Color.Black;
            AddToGrid(readingsGrid, maxTitleLabel, 1, 1);

            Label averageTitleLabel = CreateBoldLabel("sAverageTitle", "iMinMaxAverageFontSize", LayoutOptions.Center, LayoutOptions.Center);
            averageTitleLabel.TextColor = Color.Black;
            AddToGrid(readingsGrid, averageTitleLabel, 1, 2);

            Frame minFrame = CreateReadingFrame(CreateReadingLabel("marginMinMaxAvg", "sMinCOReadingPPM", "iMinMaxAverageFontSize"));
            minFrame.SetBinding(VisualElement.BackgroundColorProperty, "MinAmbientCOBackgroundColor");
            AddToGrid(readingsGrid, minFrame, 2, 0);

            Frame maxFrame = CreateReadingFrame(CreateReadingLabel("marginMinMaxAvg", "sMaxCOReadingPPM", "iMinMaxAverageFontSize"));
            maxFrame.SetBinding(VisualElement.BackgroundColorProperty, "MaxAmbientCOBackgroundColor");
            AddToGrid(readingsGrid, maxFrame, 2, 1);

            Frame averageFrame = CreateReadingFrame(CreateReadingLabel("marginMinMaxAvg", "sAverageCOReadingPPM", "iMinMaxAverageFontSize"));
            averageFrame.SetBinding(VisualElement.BackgroundColorProperty, "AverageAmbientCOBackgroundColor");
            AddToGrid(readingsGrid, averageFrame, 2, 2);

            Label timerLabel = CreateBoldLabel("sAmbientCOTimerLabel", "iCountDownLabelFontSize", LayoutOptions.Center, LayoutOptions.Center);
            timerLabel.TextColor = Color.Black;
            timerLabel.SetBinding(View.HorizontalOptionsProperty, "LayoutAmbientCOTimerLabelHorizontalOptions");
            timerLabel.VerticalTextAlignment = TextAlignment.Center;
            AddToGrid(readingsGrid, timerLabel, 3, 0, 2);

            TimerPicker = new CustomPicker();
            TimerPicker.SetBinding(View.MarginProperty, "marginPicker");
            TimerPicker.Title = "Select Timer";
            TimerPicker.SetBinding(Picker.TitleColorProperty, "pickerTitleColor");
            TimerPicker.SetBinding(Picker.FontSizeProperty, "iPickerLabelFontSize");
            TimerPicker.SetBinding(Picker.ItemsSourceProperty, "listTimer60");
            TimerPicker.SetBinding(Picker.SelectedIndexProperty, new Binding("iAmbientCOTimerMins", BindingMode.TwoWay, (IValueConverter)Resources["dropDownIndexToPlusOneInt"]));
            TimerPicker.SetBinding(VisualElement.IsVisibleProperty, "bCountdownTimerPickerVisible");
            TimerPicker.SetValue(CustomPicker.ImageProperty, "ic_arrow_drop_down");
            TimerPicker.Style = (Style)GetStaticResource("OBDELIACustomPickerStyle");
            AddToGrid(readingsGrid, TimerPicker, 3, 2);

            Frame countDownFrame = CreateReadingFrame(CreateReadingLabel("marginCountDownTimerText", "sCountDownTimerText", "iAmbientCOReadingFontSize"));
            countDownFrame.BackgroundColor = (Color)GetStaticResource("OBDELIAReadingBackGroundColor");
            AddToGrid(readingsGrid, countDownFrame, 4, 0, 3);

            AddToGrid(mainGrid, readingsGrid, 5);

            AddToGrid(mainGrid, CreateSeparator(LayoutOptions.End), 7);

            // Buttons
            Grid buttonGrid = new Grid();
            RowDefinition belowButtonRow = new RowDefinition();
            belowButtonRow.SetBinding(RowDefinition.HeightProperty, "iBelowButtonPadding");
            buttonGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            buttonGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            buttonGrid.RowDefinitions.Add(belowButtonRow);
            AddColumns(buttonGrid, GridLength.Star, GridLength.Star);

            AddToGrid(buttonGrid, CreateButton("sStartStopTestButtonLabel", "bTestButtonEnabled", "OnStartStopTestButtonClicked"), 0, 0, 2);
            AddToGrid(buttonGrid, CreateButton("sCreateReportButtonLabel", "bReportButtonEnabled", "OnCOCreateReportButtonClicked"), 1, 0);
            AddToGrid(buttonGrid, CreateButton("sStartStopPumpButtonLabel", "bPumpButtonEnabled", "OnStartStopPumpButtonClicked"), 1, 1);

            AddToGrid(mainGrid, buttonGrid, 8);

            Content = mainGrid;
        }

        /// <summary>
        /// The page dictionary holds only the converter, so colours and styles resolve from
        /// Application.Current.Resources, and a missing key there throws.
        /// </summary>
        private object GetStaticResource(string sKey)
        {
            if (Resources != null && Resources.TryGetValue(sKey, out object oValue))
            {
                return oValue;
            }
            return Application.Current.Resources[sKey];
        }

        private static void AddRows(Grid grid, params GridLength[] heights)
        {
            foreach (GridLength height in heights)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = height });
            }
        }

        private static void AddColumns(Grid grid, params GridLength[] widths)
        {
            foreach (GridLength width in widths)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = width });
            }
        }

        /// <summary>
        /// The row, column and span are set before the view is added, and the defaults place it in
        /// column 0 spanning one column.
        /// </summary>
        private static void AddToGrid(Grid grid, View view, int iRow, int iColumn = 0, int iColumnSpan = 1)
        {
            Grid.SetRow(view, iRow);
            Grid.SetColumn(view, iColumn);
            Grid.SetColumnSpan(view, iColumnSpan);
            grid.Children.Add(view);
        }

        private BoxView CreateSeparator(LayoutOptions verticalOptions)
        {
            return new BoxView
            {
                BackgroundColor = (Color)GetStaticResource("OBDELIASeperatorColor"),
                HeightRequest = 1,
                VerticalOptions = verticalOptions,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
        }

        private static Label CreateBoldLabel(string sTextPath, string sFontSizePath, LayoutOptions verticalOptions, LayoutOptions horizontalOptions)
        {
            Label label = new Label
            {
                VerticalOptions = verticalOptions,
                HorizontalOptions = horizontalOptions,
                FontAttributes = FontAttributes.Bold
            };
            label.SetBinding(Label.TextProperty, sTextPath);
            label.SetBinding(Label.FontSizeProperty, sFontSizePath);
            return label;
        }

        /// <summary>
        /// Reuses CreateBoldLabel, then forces white, centred text for display inside a coloured
        /// frame.
        /// </summary>
        private static Label CreateReadingLabel(string sMarginPath, string sTextPath, string sFontSizePath)
        {
            Label label = CreateBoldLabel(sTextPath, sFontSizePath, LayoutOptions.FillAndExpand, LayoutOptions.FillAndExpand);
            label.SetBinding(View.MarginProperty, sMarginPath);
            label.TextColor = Color.White;
            label.HorizontalTextAlignment = TextAlignment.Center;
            label.VerticalTextAlignment = TextAlignment.Center;
            return label;
        }

        private Frame CreateReadingFrame(Label content)
        {
            // Zero padding lets the label fill the frame, so the frame's bound background colour
            // shows behind the text.
            Frame frame = new Frame
            {
                Padding = new Thickness(0),
                BorderColor = (Color)GetStaticResource("OBDELIAThemeColor"),
                Content = content
            };
            frame.SetBinding(Frame.CornerRadiusProperty, "iCornerRadius");
            return frame;
        }

        private OBDELIAButton CreateButton(string sTextPath, string sEnabledPath, string sCommandPath)
        {
            OBDELIAButton button = new OBDELIAButton();
            button.SetBinding(Button.TextProperty, sTextPath);
            button.SetBinding(Button.FontSizeProperty, "iButtonFontSize");
            button.Style = (Style)GetStaticResource("OBDELIAButtonStyle");
            button.SetBinding(View.MarginProperty, "iMargin");
            button.SetBinding(Button.PaddingProperty, "iPadding");
            button.SetBinding(Button.BorderRadiusProperty, "iCornerRadius");
            button.SetBinding(Button.BorderWidthProperty, "iBorderWidth");
            button.SetBinding(VisualElement.IsEnabledProperty, sEnabledPath);
            // The command path is a property name on the view model, so that property must expose
            // an ICommand.
            button.SetBinding(Button.CommandProperty, sCommandPath);
            return button;
        }
        #endregion
    }
}
