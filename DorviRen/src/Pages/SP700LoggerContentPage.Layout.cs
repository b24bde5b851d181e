/*
 * Builds the logger page in code, binding its texts, sizes and visibility to the binding context.
 * The status frame shows while bLoggerRunning is true, and the stopped grid with download and
 * settings shows otherwise. Resource lookups check the page first, then the application.
 */
using DorviRen.Converters;
using DorviRen.Resources.CustomRenderers;
using Xamarin.Forms;

namespace DorviRen.Pages {
    public partial class SP700LoggerContentPage : BaseContentPage {
        /// <summary>
        /// The InverseBoolean converter must be in the page resources before the stopped grid's
        /// visibility binding looks it up.
        /// </summary>
        private void InitializeComponent() {
            Resources = new ResourceDictionary {
                { "InverseBoolean", new InverseBooleanValueConverter() }
            };
            SetValue(BaseContentPage.EnableBackButtonOverrideProperty, true);
            this.SetBinding(Page.TitleProperty, "sLoggerTabHeading");
            var iconSource = new OnPlatform<FileImageSource> {
                iOS = (FileImageSource)new FileImageSourceConverter().ConvertFromInvariantString("TabIcon.png")
            };
            SetValue(Page.IconProperty, (FileImageSource)iconSource);

            var mainGrid = new Grid();
            mainGrid.BackgroundColor = (Color)GetStaticResource("OBDELIABackGroundColor");
            mainGrid.SetBinding(Xamarin.Forms.Layout.PaddingProperty, "paddingMainGrid");
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var topSeparator = new BoxView();
            Grid.SetRow(topSeparator, 0);
            topSeparator.BackgroundColor = (Color)GetStaticResource("OBDELIASeperatorColor");
            topSeparator.HeightRequest = 1;
            topSeparator.VerticalOptions = LayoutOptions.Start;
            topSeparator.HorizontalOptions = LayoutOptions.FillAndExpand;
            mainGrid.Children.Add(topSeparator);

            var headerGrid = new Grid();
            Grid.SetRow(headerGrid, 1);
            var headerRow = new RowDefinition();
            headerRow.SetBinding(RowDefinition.HeightProperty, "gridlengthHeaderLabelFontSize");
            headerGrid.RowDefinitions.Add(headerRow);
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var dateTimeLabel = new Label();
            Grid.SetRow(dateTimeLabel, 0);
            Grid.SetColumn(dateTimeLabel, 0);
            Grid.SetColumnSpan(dateTimeLabel, 2);
            dateTimeLabel.SetBinding(Label.TextProperty, "sDateTime");
            dateTimeLabel.TextColor = Color.Black;
            dateTimeLabel.VerticalOptions = LayoutOptions.Center;
            dateTimeLabel.HorizontalOptions = LayoutOptions.Center;
            dateTimeLabel.SetBinding(Label.FontSizeProperty, "iHeaderLabelFontSize");
            dateTimeLabel.FontAttributes = FontAttributes.Bold;
            headerGrid.Children.Add(dateTimeLabel);

            var batteryLabel = new Label();
            Grid.SetRow(batteryLabel, 0);
            Grid.SetColumn(batteryLabel, 2);
            batteryLabel.SetBinding(Label.TextProperty, "sBatteryLabel");
            batteryLabel.TextColor = Color.Black;
            batteryLabel.VerticalOptions = LayoutOptions.Center;
            batteryLabel.HorizontalOptions = LayoutOptions.Center;
            batteryLabel.SetBinding(Label.FontSizeProperty, "iHeaderLabelFontSize");
            batteryLabel.FontAttributes = FontAttributes.Bold;
            headerGrid.Children.Add(batteryLabel);

            var batteryPercentageLabel = new Label();
            Grid.SetRow(batteryPercentageLabel, 0);
            Grid.SetColumn(batteryPercentageLabel, 3);
            batteryPercentageLabel.SetBinding(Label.TextProperty, "sBatteryPercentage");
            batteryPercentageLabel.SetBinding(Label.TextColorProperty, "ColorBatteryPercentage");
            batteryPercentageLabel.VerticalOptions = LayoutOptions.Center;
            batteryPercentageLabel.HorizontalOptions = LayoutOptions.Center;
            batteryPercentageLabel.SetBinding(Label.FontSizeProperty, "iHeaderLabelFontSize");
            batteryPercentageLabel.FontAttributes = FontAttributes.Bold;
            headerGrid.Children.Add(batteryPercentageLabel);
            mainGrid.Children.Add(headerGrid);

            var headerSeparator = new BoxView();
            Grid.SetRow(headerSeparator, 2);
            headerSeparator.BackgroundColor = (Color)GetStaticResource("OBDELIASeperatorColor");
            headerSeparator.HeightRequest = 1;
            headerSeparator.VerticalOptions = LayoutOptions.Start;
            headerSeparator.HorizontalOptions = LayoutOptions.FillAndExpand;
            mainGrid.Children.Add(headerSeparator);

            var contentGrid = new Grid();
            Grid.SetRow(contentGrid, 3);
            contentGrid.RowSpacing = 0;
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.01, GridUnitType.Star) });
            var startedRow = new RowDefinition();
            startedRow.SetBinding(RowDefinition.HeightProperty, "rowHeightLoggingStartedDisplay");
            contentGrid.RowDefinitions.Add(startedRow);
            var stoppedRow = new RowDefinition();
            stoppedRow.SetBinding(RowDefinition.HeightProperty, "rowHeightLoggingStoppedDisplay");
            contentGrid.RowDefinitions.Add(stoppedRow);

            var loggerTitleLabel = new Label();
            Grid.SetRow(loggerTitleLabel, 0);
            loggerTitleLabel.SetBinding(Label.TextProperty, "sLoggerTitle");
            loggerTitleLabel.TextColor = Color.Black;
            loggerTitleLabel.VerticalOptions = LayoutOptions.FillAndExpand;
            loggerTitleLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            loggerTitleLabel.HorizontalTextAlignment = TextAlignment.Center;
            loggerTitleLabel.VerticalTextAlignment = TextAlignment.Center;
            loggerTitleLabel.SetBinding(Label.FontSizeProperty, "iLoggerTitleFontSize");
            loggerTitleLabel.FontAttributes = FontAttributes.Bold;
            contentGrid.Children.Add(loggerTitleLabel);

            var loggingStatusFrame = new Frame();
            Grid.SetRow(loggingStatusFrame, 2);
            loggingStatusFrame.Padding = new Thickness(0);
            loggingStatusFrame.BorderColor = (Color)GetStaticResource("OBDELIAThemeColor");
            loggingStatusFrame.BackgroundColor = (Color)GetStaticResource("OBDELIAReadingBackGroundColor");
            loggingStatusFrame.SetBinding(Frame.CornerRadiusProperty, "iCornerRadius");
            loggingStatusFrame.SetBinding(VisualElement.IsVisibleProperty, "bLoggerRunning");

            var loggingStatusGrid = new Grid();
            loggingStatusGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
            loggingStatusGrid.VerticalOptions = LayoutOptions.FillAndExpand;
            loggingStatusGrid.RowSpacing = 0;
            loggingStatusGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            for (int group = 0; group < 5; group++) {
                loggingStatusGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                loggingStatusGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                if (group < 4) {
                    loggingStatusGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.4, GridUnitType.Star) });
                }
            }
            loggingStatusGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            loggingStatusGrid.Children.Add(CreateStatusLabel(1, "sLogCountInfoTitle", true));
            loggingStatusGrid.Children.Add(CreateStatusLabel(2, "sLogCountInfo", false));
            loggingStatusGrid.Children.Add(CreateStatusLabel(4, "sLoggingElaspedTimeTitle", true));
            loggingStatusGrid.Children.Add(CreateStatusLabel(5, "sLoggingElaspedTime", false));
            loggingStatusGrid.Children.Add(CreateStatusLabel(7, "sLoggingTimeLeftTitle", true));
            loggingStatusGrid.Children.Add(CreateStatusLabel(8, "sLoggingTimeLeft", false));
            loggingStatusGrid.Children.Add(CreateStatusLabel(10, "sLoggingIntervalTitle", true));
            loggingStatusGrid.Children.Add(CreateStatusLabel(11, "sLoggingInterval", false));
            loggingStatusGrid.Children.Add(CreateStatusLabel(13, "sExpectedLogEndDateTimeTitle", true));
            loggingStatusGrid.Children.Add(CreateStatusLabel(14, "sExpectedLogEndDateTime", false));
            loggingStatusFrame.Content = loggingStatusGrid;
            contentGrid.Children.Add(loggingStatusFrame);

            var loggerStoppedGrid = new Grid();
            Grid.SetRow(loggerStoppedGrid, 3);
            loggerStoppedGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
            loggerStoppedGrid.VerticalOptions = LayoutOptions.FillAndExpand;
            loggerStoppedGrid.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("bLoggerRunning", converter: (IValueConverter)GetStaticResource("InverseBoolean")));
            loggerStoppedGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            loggerStoppedGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var downloadFrame = new Frame();
            Grid.SetRow(downloadFrame, 0);
            downloadFrame.BorderColor = (Color)GetStaticResource("OBDELIAThemeColor");
            downloadFrame.BackgroundColor = (Color)GetStaticResource("OBDELIAReadingBackGroundColor");
            downloadFrame.SetBinding(Frame.CornerRadiusProperty, "iCornerRadius");
            downloadFrame.SetBinding(VisualElement.IsVisibleProperty, "bLogDataAvailableForDownload");

            var downloadStack = new StackLayout();
            downloadStack.Orientation = StackOrientation.Vertical;

            var downloadAvailableLabel = new Label();
            downloadAvailableLabel.SetBinding(Label.TextProperty, "sDownloadAvailableTitle");
            downloadAvailableLabel.TextColor = Color.White;
            downloadAvailableLabel.VerticalOptions = LayoutOptions.FillAndExpand;
            downloadAvailableLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            downloadAvailableLabel.HorizontalTextAlignment = TextAlignment.Center;
            downloadAvailableLabel.VerticalTextAlignment = TextAlignment.Center;
            downloadAvailableLabel.SetBinding(Label.FontSizeProperty, "iDownloadAvailableTitleFontSize");
            downloadStack.Children.Add(downloadAvailableLabel);

            var downloadButton = new OBDELIAButton();
            downloadButton.SetBinding(Button.TextProperty, "sDownloadLogAndCreateReportTitle");
            downloadButton.SetBinding(Button.FontSizeProperty, "iButtonFontSize");
            downloadButton.Style = (Style)GetStaticResource("OBDELIAButtonStyle");
            downloadButton.SetBinding(View.MarginProperty, "iMargin");
            downloadButton.SetBinding(Button.PaddingProperty, "iPadding");
            downloadButton.SetBinding(Button.BorderRadiusProperty, "iCornerRadius");
            downloadButton.SetBinding(Button.BorderWidthProperty, "iBorderWidth");
            downloadButton.SetBinding(Button.CommandProperty, "OnDownloadLogAndCreateReportButtonClicked");
            downloadStack.Children.Add(downloadButton);
            downloadFrame.Content = downloadStack;
            loggerStoppedGrid.Children.Add(downloadFrame);

            var settingsFrame = new Frame();
            Grid.SetRow(settingsFrame, 1);
            settingsFrame.BorderColor = (Color)GetStaticResource("OBDELIAThemeColor");
            settingsFrame.BackgroundColor = (Color)GetStaticResource("OBDELIABackGroundColor");
            settingsFrame.SetBinding(Frame.CornerRadiusProperty, "iCornerRadius");

            var settingsGrid = new Grid();
            settingsGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
            settingsGrid.VerticalOptions = LayoutOptions.FillAndExpand;
            settingsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            settingsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            settingsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            settingsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            settingsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            settingsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            settingsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var settingsTitleLabel = new Label();
            Grid.SetRow(settingsTitleLabel, 0);
            Grid.SetColumn(settingsTitleLabel, 0);
            Grid.SetColumnSpan(settingsTitleLabel, 3);
            settingsTitleLabel.SetBinding(Label.TextProperty, "sLoggerSettingsTitle");
            settingsTitleLabel.TextColor = Color.Black;
            settingsTitleLabel.VerticalOptions = LayoutOptions.FillAndExpand;
            settingsTitleLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            settingsTitleLabel.HorizontalTextAlignment = TextAlignment.Center;
            settingsTitleLabel.VerticalTextAlignment = TextAlignment.Start;
            settingsTitleLabel.SetBinding(Label.FontSizeProperty, "iLoggerSettingsTitleFontSize");
            settingsTitleLabel.FontAttributes = FontAttributes.Bold;
            settingsGrid.Children.Add(settingsTitleLabel);

            var intervalTitleLabel = new Label();
            Grid.SetRow(intervalTitleLabel, 1);
            Grid.SetColumn(intervalTitleLabel, 0);
            intervalTitleLabel.SetBinding(Label.TextProperty, "sIntervalTitle");
            intervalTitleLabel.TextColor = Color.Black;
            intervalTitleLabel.VerticalOptions = LayoutOptions.FillAndExpand;
            intervalTitleLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            intervalTitleLabel.HorizontalTextAlignment = TextAlignment.Start;
            intervalTitleLabel.VerticalTextAlignment = TextAlignment.Center;
            intervalTitleLabel.SetBinding(Label.FontSizeProperty, "iLoggerSettingsTextFontSize");
            settingsGrid.Children.Add(intervalTitleLabel);

            var minutesPicker = new CustomPicker();
            Grid.SetRow(minutesPicker, 1);
            Grid.SetColumn(minutesPicker, 1);
            minutesPicker.Title = "Select Minutes";
            minutesPicker.SetBinding(Picker.TitleColorProperty, "pickerTitleColor");
            minutesPicker.SetBinding(Picker.FontSizeProperty, "iPickerLabelFontSize");
            minutesPicker.SetBinding(Picker.ItemsSourceProperty, "listLoggerMinsInterval");
            minutesPicker.SetBinding(Picker.SelectedIndexProperty, "iLoggerIntervalMins");
            minutesPicker.SetValue(CustomPicker.ImageProperty, "ic_arrow_drop_down");
            minutesPicker.HorizontalOptions = LayoutOptions.FillAndExpand;
            minutesPicker.VerticalOptions = LayoutOptions.FillAndExpand;
            settingsGrid.Children.Add(minutesPicker);

            var secondsPicker = new CustomPicker();
            Grid.SetRow(secondsPicker, 1);
            Grid.SetColumn(secondsPicker, 2);
            secondsPicker.Title = "Select Seconds";
            secondsPicker.SetBinding(Picker.TitleColorProperty, "pickerTitleColor");
            secondsPicker.SetBinding(Picker.FontSizeProperty, "iPickerLabelFontSize");
            secondsPicker.SetBinding(Picker.ItemsSourceProperty, "listLoggerSecsInterval");
            secondsPicker.SetBinding(Picker.SelectedIndexProperty, "iLoggerIntervalSecs");
            secondsPicker.SetValue(CustomPicker.ImageProperty, "ic_arrow_drop_down");
            secondsPicker.HorizontalOptions = LayoutOptions.FillAndExpand;
            secondsPicker.VerticalOptions = LayoutOptions.FillAndExpand;
            settingsGrid.Children.Add(secondsPicker);

            var endDateTimeTitleLabel = new Label();
            Grid.SetRow(endDateTimeTitleLabel, 2);
            Grid.SetColumn(endDateTimeTitleLabel, 0);
            endDateTimeTitleLabel.SetBinding(Label.TextProperty, "sEndDateTimeTitle");
            endDateTimeTitleLabel.TextColor = Color.Black;
            endDateTimeTitleLabel.VerticalOptions = LayoutOptions.FillAndExpand;
            endDateTimeTitleLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            endDateTimeTitleLabel.HorizontalTextAlignment = TextAlignment.Start;
            endDateTimeTitleLabel.VerticalTextAlignment = TextAlignment.Center;
            endDateTimeTitleLabel.SetBinding(Label.FontSizeProperty, "iLoggerSettingsTextFontSize");
            settingsGrid.Children.Add(endDateTimeTitleLabel);

            var endDatePicker = new CustomDatePicker();
            Grid.SetRow(endDatePicker, 2);
            Grid.SetColumn(endDatePicker, 1);
            endDatePicker.SetBinding(DatePicker.DateProperty, "dtSelectedEndDateTime");
            endDatePicker.Format = "D";
            endDatePicker.BackgroundColor = (Color)GetStaticResource("OBDELIAThemeColor");
            endDatePicker.HorizontalOptions = LayoutOptions.FillAndExpand;
            endDatePicker.SetBinding(DatePicker.TextColorProperty, "clrDateTimePickerText");
            endDatePicker.SetBinding(DatePicker.FontSizeProperty, "iLoggerSettingsTextFontSize");
            settingsGrid.Children.Add(endDatePicker);

            var endTimePicker = new CustomTimePicker();
            Grid.SetRow(endTimePicker, 2);
            Grid.SetColumn(endTimePicker, 2);
            endTimePicker.SetBinding(TimePicker.TimeProperty, "timeSpanSelectedEndTime");
            endTimePicker.BackgroundColor = (Color)GetStaticResource("OBDELIAThemeColor");
            endTimePicker.HorizontalOptions = LayoutOptions.FillAndExpand;
            endTimePicker.SetBinding(TimePicker.TextColorProperty, "clrDateTimePickerText");
            endTimePicker.SetBinding(TimePicker.FontSizeProperty, "iLoggerSettingsTextFontSize");
            settingsGrid.Children.Add(endTimePicker);

            var settingsErrorLabel = new Label();
            Grid.SetRow(settingsErrorLabel, 3);
            Grid.SetColumn(settingsErrorLabel, 0);
            Grid.SetColumnSpan(settingsErrorLabel, 3);
            settingsErrorLabel.SetBinding(Label.TextProperty, "sLoggingSettingsErrorMessage");
            settingsErrorLabel.TextColor = Color.Red;
            settingsErrorLabel.VerticalOptions = LayoutOptions.FillAndExpand;
            settingsErrorLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            settingsErrorLabel.HorizontalTextAlignment = TextAlignment.Center;
            settingsErrorLabel.VerticalTextAlignment = TextAlignment.Center;
            settingsErrorLabel.SetBinding(Label.FontSizeProperty, "iLoggerSettingsTextFontSize");
            settingsGrid.Children.Add(settingsErrorLabel);
            settingsFrame.Content = settingsGrid;
            loggerStoppedGrid.Children.Add(settingsFrame);
            contentGrid.Children.Add(loggerStoppedGrid);
            mainGrid.Children.Add(contentGrid);

            var bottomSeparator = new BoxView();
            Grid.SetRow(bottomSeparator, 4);
            bottomSeparator.BackgroundColor = (Color)GetStaticResource("OBDELIASeperatorColor");
            bottomSeparator.HeightRequest = 1;
            bottomSeparator.VerticalOptions = LayoutOptions.End;
            bottomSeparator.HorizontalOptions = LayoutOptions.FillAndExpand;
            mainGrid.Children.Add(bottomSeparator);

            var buttonGrid = new Grid();
            Grid.SetRow(buttonGrid, 5);
            buttonGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var belowButtonRow = new RowDefinition();
            belowButtonRow.SetBinding(RowDefinition.HeightProperty, "iBelowButtonPadding");
            buttonGrid.RowDefinitions.Add(belowButtonRow);

            var startStopButton = new OBDELIAButton();
            Grid.SetRow(startStopButton, 0);
            startStopButton.SetBinding(Button.TextProperty, "sStartStopLoggerButtonLabel");
            startStopButton.SetBinding(Button.FontSizeProperty, "iButtonFontSize");
            startStopButton.Style = (Style)GetStaticResource("OBDELIAButtonStyle");
            startStopButton.SetBinding(View.MarginProperty, "iMargin");
            startStopButton.SetBinding(Button.PaddingProperty, "iPadding");
            startStopButton.SetBinding(Button.BorderRadiusProperty, "iCornerRadius");
            startStopButton.SetBinding(Button.BorderWidthProperty, "iBorderWidth");
            startStopButton.SetBinding(Button.CommandProperty, "OnStartStopLoggingButtonClicked");
            startStopButton.SetBinding(VisualElement.IsEnabledProperty, "bAreLoggerSettingsValid");
            buttonGrid.Children.Add(startStopButton);
            mainGrid.Children.Add(buttonGrid);

            Content = mainGrid;
        }

        /// <summary>
        /// The caller passes the status grid row; titles get bold text and the title font-size
        /// path.
        /// </summary>
        private static Label CreateStatusLabel(int row, string textPath, bool isTitle) {
            var label = new Label();
            Grid.SetRow(label, row);
            label.SetBinding(Label.TextProperty, textPath);
            label.TextColor = Color.White;
            label.VerticalOptions = LayoutOptions.FillAndExpand;
            label.HorizontalOptions = LayoutOptions.FillAndExpand;
            label.HorizontalTextAlignment = TextAlignment.Center;
            label.VerticalTextAlignment = TextAlignment.Center;
            label.SetBinding(Label.FontSizeProperty, isTitle ? "iLoggingStatusTitleTextFontSize" : "iLoggingStatusInfoTextFontSize");
            if (isTitle) {
                label.FontAttributes = FontAttributes.Bold;
            }
            return label;
        }

        private object GetStaticResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value)) {
                return value;
            }
            // This is reached only when the page has no such key.
            return Application.Current.Resources[key];
        }
    }
}
