/*
 * Builds the logger page's view tree in code, with nearly every text, font size, visibility and
 * command bound by path to the page's binding context. A main grid stacks a header, the logger
 * area and a start/stop button, with thin separator rows between them. The logger area shows a
 * status frame while bLoggerRunning is true and the download and settings panel otherwise. The
 * static helpers create labels, pickers, separators and buttons and place them through Grid
 * attached properties.
 */
using DorviRen.Converters;
using DorviRen.Resources.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    public partial class SP597LoggerContentPage : BaseContentPage
    {
        /// <summary>
        /// Resources must be filled first, because the stopped panel later reads the InverseBoolean
        /// converter from it. Main grid rows 0, 2 and 4 are 2-unit separator rows, row 3 takes the
        /// remaining height, and rows 1 and 5 size to their content.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("InverseBoolean", new InverseBooleanValueConverter());

            SetValue(BaseContentPage.EnableBackButtonOverrideProperty, true);
            this.SetBinding(TitleProperty, "sLoggerTabHeading");
            Icon = Device.RuntimePlatform == Device.iOS ? (FileImageSource)"TabIcon.png" : null;

            var mainGrid = new Grid
            {
                BackgroundColor = GetAppResource<Color>("OBDELIABackGroundColor"),
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(2) },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(2) },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(2) },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            mainGrid.SetBinding(Xamarin.Forms.Layout.PaddingProperty, "paddingMainGrid");

            mainGrid.Children.Add(CreateSeparator(0, LayoutOptions.Start));

            //
            // Header: date/time and battery status
            //
            var headerRow = new RowDefinition();
            headerRow.SetBinding(RowDefinition.HeightProperty, "gridlengthHeaderLabelFontSize");
            var headerGrid = new Grid
            {
                RowDefinitions = { headerRow },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            Grid.SetRow(headerGrid, 1);

            var dateTimeLabel = CreateHeaderLabel(0, "sDateTime");
            dateTimeLabel.TextColor = Color.Black;
            Grid.SetColumnSpan(dateTimeLabel, 2);
            headerGrid.Children.Add(dateTimeLabel);

            var batteryLabel = CreateHeaderLabel(2, "sBatteryLabel");
            batteryLabel.TextColor = Color.Black;
            headerGrid.Children.Add(batteryLabel);

            var batteryPercentageLabel = CreateHeaderLabel(3, "sBatteryPercentage");
            batteryPercentageLabel.SetBinding(Label.TextColorProperty, "ColorBatteryPercentage");
            headerGrid.Children.Add(batteryPercentageLabel);

            mainGrid.Children.Add(headerGrid);

            mainGrid.Children.Add(CreateSeparator(2, LayoutOptions.Start));

            //
            // Logger content
            //
            var startedRow = new RowDefinition();
            startedRow.SetBinding(RowDefinition.HeightProperty, "rowHeightLoggingStartedDisplay");
            var stoppedRow = new RowDefinition();
            stoppedRow.SetBinding(RowDefinition.HeightProperty, "rowHeightLoggingStoppedDisplay");
            var loggerGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(0.01, GridUnitType.Star) },
                    startedRow,
                    stoppedRow
                }
            };
            Grid.SetRow(loggerGrid, 3);

            loggerGrid.Children.Add(CreateTextLabel(0, "sLoggerTitle", "iLoggerTitleFontSize", Color.Black, TextAlignment.Center, TextAlignment.Center, true));

            //
            // Logging status, shown while the logger is running
            //
            var statusGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(0.4, GridUnitType.Star) },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(0.4, GridUnitType.Star) },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(0.4, GridUnitType.Star) },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(0.4, GridUnitType.Star) },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            statusGrid.Children.Add(CreateTextLabel(1, "sLogCountInfoTitle", "iLoggingStatusTitleTextFontSize", Color.White, TextAlignment.Center, TextAlignment.Center, true));
            statusGrid.Children.Add(CreateTextLabel(2, "sLogCountInfo", "iLoggingStatusInfoTextFontSize", Color.White, TextAlignment.Center, TextAlignment.Center, false));
            statusGrid.Children.Add(CreateTextLabel(4, "sLoggingElaspedTimeTitle", "iLoggingStatusTitleTextFontSize", Color.White, TextAlignment.Center, TextAlignment.Center, true));
            statusGrid.Children.Add(CreateTextLabel(5, "sLoggingElaspedTime", "iLoggingStatusInfoTextFontSize", Color.White, TextAlignment.Center, TextAlignment.Center, false));
            statusGrid.Children.Add(CreateTextLabel(7, "sLoggingTimeLeftTitle", "iLoggingStatusTitleTextFontSize", Color.White, TextAlignment.Center, TextAlignment.Center, true));
            statusGrid.Children.Add(CreateTextLabel(8, "sLoggingTimeLeft", "iLoggingStatusInfoTextFontSize", Color.White, TextAlignment.Center, TextAlignment.Center, false));
            statusGrid.Children.Add(CreateTextLabel(10, "sLoggingIntervalTitle", "iLoggingStatusTitleTextFontSize", Color.White, TextAlignment.Center, TextAlignment.Center, true));
            statusGrid.Children.Add(CreateTextLabel(11, "sLoggingInterval", "iLoggingStatusInfoTextFontSize", Color.White, TextAlignment.Center, TextAlignment.Center, false));
            statusGrid.Children.Add(CreateTextLabel(13, "sExpectedLogEndDateTimeTitle", "iLoggingStatusTitleTextFontSize", Color.White, TextAlignment.Center, TextAlignment.Center, true));
            statusGrid.Children.Add(CreateTextLabel(14, "sExpectedLogEndDateTime", "iLoggingStatusInfoTextFontSize", Color.White, TextAlignment.Center, TextAlignment.Center, false));

            var statusFrame = new Frame
            {
                Padding = new Thickness(0),
                BorderColor = GetAppResource<Color>("OBDELIAThemeColor"),
                BackgroundColor = GetAppResource<Color>("OBDELIAReadingBackGroundColor"),
                Content = statusGrid
            };
            Grid.SetRow(statusFrame, 2);
            statusFrame.SetBinding(Frame.CornerRadiusProperty, "iCornerRadius");
            statusFrame.SetBinding(IsVisibleProperty, "bLoggerRunning");
            loggerGrid.Children.Add(statusFrame);

            //
            // Download and logger settings, shown while the logger is stopped
            //
            var stoppedGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            Grid.SetRow(stoppedGrid, 3);
            stoppedGrid.SetBinding(IsVisibleProperty, new Binding("bLoggerRunning", converter: (IValueConverter)Resources["InverseBoolean"]));

            var downloadLabel = new Label
            {
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            downloadLabel.SetBinding(Label.TextProperty, "sDownloadAvailableTitle");
            downloadLabel.SetBinding(Label.FontSizeProperty, "iDownloadAvailableTitleFontSize");

            var downloadLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    downloadLabel,
                    CreateButton("sDownloadLogAndCreateReportTitle", "OnDownloadLogAndCreateReportButtonClicked")
                }
            };

            var downloadFrame = new Frame
            {
                BorderColor = GetAppResource<Color>("OBDELIAThemeColor"),
                BackgroundColor = GetAppResource<Color>("OBDELIAReadingBackGroundColor"),
                Content = downloadLayout
            };
            Grid.SetRow(downloadFrame, 0);
            downloadFrame.SetBinding(Frame.CornerRadiusProperty, "iCornerRadius");
            downloadFrame.SetBinding(IsVisibleProperty, "bLogDataAvailableForDownload");
            stoppedGrid.Children.Add(downloadFrame);

            var settingsGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            var settingsTitleLabel = CreateTextLabel(0, "sLoggerSettingsTitle", "iLoggerSettingsTitleFontSize", Color.Black, TextAlignment.Center, TextAlignment.Start, true);
            Grid.SetColumn(settingsTitleLabel, 0);
            Grid.SetColumnSpan(settingsTitleLabel, 3);
            settingsGrid.Children.Add(settingsTitleLabel);

            var intervalTitleLabel = CreateTextLabel(1, "sIntervalTitle", "iLoggerSettingsTextFontSize", Color.Black, TextAlignment.Start, TextAlignment.Center, false);
            Grid.SetColumn(intervalTitleLabel, 0);
            settingsGrid.Children.Add(intervalTitleLabel);

            settingsGrid.Children.Add(CreateIntervalPicker(1, "Select Minutes", "listLoggerMinsInterval", "iLoggerIntervalMins"));
            settingsGrid.Children.Add(CreateIntervalPicker(2, "Select Seconds", "listLoggerSecsInterval", "iLoggerIntervalSecs"));

            var endDateTimeTitleLabel = CreateTextLabel(2, "sEndDateTimeTitle", "iLoggerSettingsTextFontSize", Color.Black, TextAlignment.Start, TextAlignment.Center, false);
            Grid.SetColumn(endDateTimeTitleLabel, 0);
            settingsGrid.Children.Add(endDateTimeTitleLabel);

            var endDatePicker = new CustomDatePicker
            {
                Format = "D",
                BackgroundColor = GetAppResource<Color>("OBDELIAThemeColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(endDatePicker, 2);
            Grid.SetColumn(endDatePicker, 1);
            endDatePicker.SetBinding(DatePicker.DateProperty, "dtSelectedEndDateTime");
            endDatePicker.SetBinding(DatePicker.TextColorProperty, "clrDateTimePickerText");
            endDatePicker.SetBinding(DatePicker.FontSizeProperty, "iLoggerSettingsTextFontSize");
            settingsGrid.Children.Add(endDatePicker);

            var endTimePicker = new CustomTimePicker
            {
                BackgroundColor = GetAppResource<Color>("OBDELIAThemeColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(endTimePicker, 2);
            Grid.SetColumn(endTimePicker, 2);
            endTimePicker.SetBinding(TimePicker.TimeProperty, "timeSpanSelectedEndTime");
            endTimePicker.SetBinding(TimePicker.TextColorProperty, "clrDateTimePickerText");
            endTimePicker.SetBinding(TimePicker.FontSizeProperty, "iLoggerSettingsTextFontSize");
            settingsGrid.Children.Add(endTimePicker);

            var settingsErrorLabel = CreateTextLabel(3, "sLoggingSettingsErrorMessage", "iLoggerSettingsTextFontSize", Color.Red, TextAlignment.Center, TextAlignment.Center, false);
            Grid.SetColumn(settingsErrorLabel, 0);
            Grid.SetColumnSpan(settingsErrorLabel, 3);
            settingsGrid.Children.Add(settingsErrorLabel);

            var settingsFrame = new Frame
            {
                BorderColor = GetAppResource<Color>("OBDELIAThemeColor"),
                BackgroundColor = GetAppResource<Color>("OBDELIABackGroundColor"),
                Content = settingsGrid
            };
            Grid.SetRow(settingsFrame, 1);
            settingsFrame.SetBinding(Frame.CornerRadiusProperty, "iCornerRadius");
            stoppedGrid.Children.Add(settingsFrame);

            loggerGrid.Children.Add(stoppedGrid);
            mainGrid.Children.Add(loggerGrid);

            mainGrid.Children.Add(CreateSeparator(4, LayoutOptions.End));

            //
            // Start/stop logging button
            //
            var belowButtonRow = new RowDefinition();
            belowButtonRow.SetBinding(RowDefinition.HeightProperty, "iBelowButtonPadding");
            var buttonGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    belowButtonRow
                }
            };
            Grid.SetRow(buttonGrid, 5);

            var startStopButton = CreateButton("sStartStopLoggerButtonLabel", "OnStartStopLoggingButtonClicked");
            Grid.SetRow(startStopButton, 0);
            startStopButton.SetBinding(IsEnabledProperty, "bAreLoggerSettingsValid");
            buttonGrid.Children.Add(startStopButton);

            mainGrid.Children.Add(buttonGrid);

            Content = mainGrid;
        }

        /// <summary>
        /// Requires Application.Current to be set. A missing key makes the indexer throw, and a
        /// value of another type makes the cast throw.
        /// </summary>
        private static T GetAppResource<T>(string key)
        {
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// Draws a 1-unit line inside a 2-unit separator row, and verticalOptions pins it to that
        /// row's top or bottom edge.
        /// </summary>
        private static BoxView CreateSeparator(int row, LayoutOptions verticalOptions)
        {
            var separator = new BoxView
            {
                BackgroundColor = GetAppResource<Color>("OBDELIASeperatorColor"),
                HeightRequest = 1,
                VerticalOptions = verticalOptions,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(separator, row);
            return separator;
        }

        private static Label CreateHeaderLabel(int column, string textPath)
        {
            var label = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold
            };
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, column);
            label.SetBinding(Label.TextProperty, textPath);
            label.SetBinding(Label.FontSizeProperty, "iHeaderLabelFontSize");
            return label;
        }

        /// <summary>
        /// Sets only the row, so the column stays 0 unless the caller sets it, as the spanning
        /// settings labels do.
        /// </summary>
        private static Label CreateTextLabel(int row, string textPath, string fontSizePath, Color textColor,
            TextAlignment horizontalTextAlignment, TextAlignment verticalTextAlignment, bool bold)
        {
            var label = new Label
            {
                TextColor = textColor,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = horizontalTextAlignment,
                VerticalTextAlignment = verticalTextAlignment
            };
            if (bold)
            {
                label.FontAttributes = FontAttributes.Bold;
            }
            Grid.SetRow(label, row);
            label.SetBinding(Label.TextProperty, textPath);
            label.SetBinding(Label.FontSizeProperty, fontSizePath);
            return label;
        }

        /// <summary>
        /// Every picker goes in settings row 1, with minutes in column 1 and seconds in column 2.
        /// SelectedIndex is bound, so the view model holds a position in the list, not the interval
        /// value.
        /// </summary>
        private static CustomPicker CreateIntervalPicker(int column, string title, string itemsSourcePath, string selectedIndexPath)
        {
            var picker = new CustomPicker
            {
                Title = title,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(picker, 1);
            Grid.SetColumn(picker, column);
            picker.SetBinding(Picker.TitleColorProperty, "pickerTitleColor");
            picker.SetBinding(Picker.FontSizeProperty, "iPickerLabelFontSize");
            picker.SetBinding(Picker.ItemsSourceProperty, itemsSourcePath);
            picker.SetBinding(Picker.SelectedIndexProperty, selectedIndexPath);
            // The arrow image is a fixed value, unlike the bound properties around it.
            picker.SetValue(CustomPicker.ImageProperty, "ic_arrow_drop_down");
            return picker;
        }

        private static OBDELIAButton CreateButton(string textPath, string commandPath)
        {
            var button = new OBDELIAButton
            {
                Style = GetAppResource<Style>("OBDELIAButtonStyle")
            };
            button.SetBinding(Button.TextProperty, textPath);
            button.SetBinding(Button.FontSizeProperty, "iButtonFontSize");
            button.SetBinding(View.MarginProperty, "iMargin");
            button.SetBinding(Button.PaddingProperty, "iPadding");
            button.SetBinding(Button.BorderRadiusProperty, "iCornerRadius");
            button.SetBinding(Button.BorderWidthProperty, "iBorderWidth");
            // commandPath names an ICommand property on the binding context, not a handler method.
            button.SetBinding(Button.CommandProperty, commandPath);
            return button;
        }
    }
}
