/*
 * Builds the logger page's visual tree in code: a main grid of thin separator rows, a date and
 * battery header, a content area and a start/stop button. Almost every text, size, visibility,
 * picker value and command is bound by a property-path string to the page's binding context, so
 * the layout itself holds only colors and styles looked up by key. The running-status frame binds
 * IsVisible to "bLoggerRunning" directly, while the settings grid binds it through the converter
 * registered as "InverseBoolean". The factory helpers only set the grid cell and bindings, and the
 * caller adds each result to its parent.
 */
using DorviRen.Converters;
using DorviRen.Resources.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    public partial class SP341LoggerContentPage : BaseContentPage
    {
        /// <summary>
        /// Resources is assigned first so that "InverseBoolean" can be found when the settings-grid
        /// binding is built further down. In the main grid, rows 0, 2 and 4 are 2-unit rows that
        /// hold the separators.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "InverseBoolean", new InverseBooleanValueConverter() }
            };
            SetValue(EnableBackButtonOverrideProperty, true);
            this.SetBinding(TitleProperty, "sLoggerTabHeading");
            Icon = Device.RuntimePlatform == Device.iOS ? (FileImageSource)"TabIcon.png" : null;

            var mainGrid = new Grid
            {
                BackgroundColor = (Color)GetStaticResource("OBDELIABackGroundColor")
            };
            mainGrid.SetBinding(Xamarin.Forms.Layout.PaddingProperty, "paddingMainGrid");
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            mainGrid.Children.Add(CreateSeparator(0, LayoutOptions.Start));

            // Header: date/time and battery state
            var headerGrid = new Grid();
            Grid.SetRow(headerGrid, 1);
            var headerRow = new RowDefinition();
            headerRow.SetBinding(RowDefinition.HeightProperty, "gridlengthHeaderLabelFontSize");
            headerGrid.RowDefinitions.Add(headerRow);
            for (int i = 0; i < 4; i++)
            {
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            }

            var dateTimeLabel = CreateHeaderLabel(0, "sDateTime");
            Grid.SetColumnSpan(dateTimeLabel, 2);
            dateTimeLabel.TextColor = Color.Black;
            headerGrid.Children.Add(dateTimeLabel);

            var batteryLabel = CreateHeaderLabel(2, "sBatteryLabel");
            batteryLabel.TextColor = Color.Black;
            headerGrid.Children.Add(batteryLabel);

            var batteryPercentageLabel = CreateHeaderLabel(3, "sBatteryPercentage");
            batteryPercentageLabel.SetBinding(Label.TextColorProperty, "ColorBatteryPercentage");
            headerGrid.Children.Add(batteryPercentageLabel);

            mainGrid.Children.Add(headerGrid);

            mainGrid.Children.Add(CreateSeparator(2, LayoutOptions.Start));

            // Content
            var contentGrid = new Grid { RowSpacing = 0 };
            Grid.SetRow(contentGrid, 3);
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.01, GridUnitType.Star) });
            var loggingStartedRow = new RowDefinition();
            loggingStartedRow.SetBinding(RowDefinition.HeightProperty, "rowHeightLoggingStartedDisplay");
            contentGrid.RowDefinitions.Add(loggingStartedRow);
            var loggingStoppedRow = new RowDefinition();
            loggingStoppedRow.SetBinding(RowDefinition.HeightProperty, "rowHeightLoggingStoppedDisplay");
            contentGrid.RowDefinitions.Add(loggingStoppedRow);

            var loggerTitleLabel = new Label
            {
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            };
            Grid.SetRow(loggerTitleLabel, 0);
            loggerTitleLabel.SetBinding(Label.TextProperty, "sLoggerTitle");
            loggerTitleLabel.SetBinding(Label.FontSizeProperty, "iLoggerTitleFontSize");
            contentGrid.Children.Add(loggerTitleLabel);

            // Logging status, shown while the logger runs
            var loggingStatusFrame = new Frame
            {
                Padding = new Thickness(0),
                BorderColor = (Color)GetStaticResource("OBDELIAThemeColor"),
                BackgroundColor = (Color)GetStaticResource("OBDELIAReadingBackGroundColor")
            };
            Grid.SetRow(loggingStatusFrame, 2);
            loggingStatusFrame.SetBinding(Frame.CornerRadiusProperty, "iCornerRadius");
            loggingStatusFrame.SetBinding(VisualElement.IsVisibleProperty, "bLoggerRunning");

            var statusGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0
            };
            statusGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            for (int i = 0; i < 4; i++)
            {
                statusGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                statusGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                statusGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.4, GridUnitType.Star) });
            }
            statusGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            statusGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            statusGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            statusGrid.Children.Add(CreateStatusLabel(1, "sLogCountInfoTitle", "iLoggingStatusTitleTextFontSize", true));
            statusGrid.Children.Add(CreateStatusLabel(2, "sLogCountInfo", "iLoggingStatusInfoTextFontSize", false));
            statusGrid.Children.Add(CreateStatusLabel(4, "sLoggingElaspedTimeTitle", "iLoggingStatusTitleTextFontSize", true));
            statusGrid.Children.Add(CreateStatusLabel(5, "sLoggingElaspedTime", "iLoggingStatusInfoTextFontSize", false));
            statusGrid.Children.Add(CreateStatusLabel(7, "sLoggingTimeLeftTitle", "iLoggingStatusTitleTextFontSize", true));
            statusGrid.Children.Add(CreateStatusLabel(8, "sLoggingTimeLeft", "iLoggingStatusInfoTextFontSize", false));
            statusGrid.Children.Add(CreateStatusLabel(10, "sLoggingIntervalTitle", "iLoggingStatusTitleTextFontSize", true));
            statusGrid.Children.Add(CreateStatusLabel(11, "sLoggingInterval", "iLoggingStatusInfoTextFontSize", false));
            statusGrid.Children.Add(CreateStatusLabel(13, "sExpectedLogEndDateTimeTitle", "iLoggingStatusTitleTextFontSize", true));
            statusGrid.Children.Add(CreateStatusLabel(14, "sExpectedLogEndDateTime", "iLoggingStatusInfoTextFontSize", false));

            loggingStatusFrame.Content = statusGrid;
            contentGrid.Children.Add(loggingStatusFrame);

            // Settings, shown while the logger is stopped
            var settingsGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(settingsGrid, 3);
            settingsGrid.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("bLoggerRunning", converter: (IValueConverter)GetStaticResource("InverseBoolean")));
            settingsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            settingsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var downloadFrame = new Frame
            {
                BorderColor = (Color)GetStaticResource("OBDELIAThemeColor"),
                BackgroundColor = (Color)GetStaticResource("OBDELIAReadingBackGroundColor")
            };
            Grid.SetRow(downloadFrame, 0);
            downloadFrame.SetBinding(Frame.CornerRadiusProperty, "iCornerRadius");
            downloadFrame.SetBinding(VisualElement.IsVisibleProperty, "bLogDataAvailableForDownload");

            var downloadStack = new StackLayout { Orientation = StackOrientation.Vertical };

            var downloadAvailableLabel = new Label
            {
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            downloadAvailableLabel.SetBinding(Label.TextProperty, "sDownloadAvailableTitle");
            downloadAvailableLabel.SetBinding(Label.FontSizeProperty, "iDownloadAvailableTitleFontSize");
            downloadStack.Children.Add(downloadAvailableLabel);

            var downloadButton = CreateButton("sDownloadLogAndCreateReportTitle", "OnDownloadLogAndCreateReportButtonClicked");
            downloadStack.Children.Add(downloadButton);

            downloadFrame.Content = downloadStack;
            settingsGrid.Children.Add(downloadFrame);

            var settingsFrame = new Frame
            {
                BorderColor = (Color)GetStaticResource("OBDELIAThemeColor"),
                BackgroundColor = (Color)GetStaticResource("OBDELIABackGroundColor")
            };
            Grid.SetRow(settingsFrame, 1);
            settingsFrame.SetBinding(Frame.CornerRadiusProperty, "iCornerRadius");

            var settingsInnerGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            for (int i = 0; i < 4; i++)
            {
                settingsInnerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            }
            for (int i = 0; i < 3; i++)
            {
                settingsInnerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            }

            var settingsTitleLabel = new Label
            {
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                FontAttributes = FontAttributes.Bold
            };
            Grid.SetRow(settingsTitleLabel, 0);
            Grid.SetColumn(settingsTitleLabel, 0);
            Grid.SetColumnSpan(settingsTitleLabel, 3);
            settingsTitleLabel.SetBinding(Label.TextProperty, "sLoggerSettingsTitle");
            settingsTitleLabel.SetBinding(Label.FontSizeProperty, "iLoggerSettingsTitleFontSize");
            settingsInnerGrid.Children.Add(settingsTitleLabel);

            settingsInnerGrid.Children.Add(CreateSettingsLabel(1, "sIntervalTitle"));
            settingsInnerGrid.Children.Add(CreateIntervalPicker(1, "Select Minutes", "listLoggerMinsInterval", "iLoggerIntervalMins"));
            settingsInnerGrid.Children.Add(CreateIntervalPicker(2, "Select Seconds", "listLoggerSecsInterval", "iLoggerIntervalSecs"));

            settingsInnerGrid.Children.Add(CreateSettingsLabel(2, "sEndDateTimeTitle"));

            var endDatePicker = new CustomDatePicker
            {
                Format = "D",
                BackgroundColor = (Color)GetStaticResource("OBDELIAThemeColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(endDatePicker, 2);
            Grid.SetColumn(endDatePicker, 1);
            endDatePicker.SetBinding(DatePicker.DateProperty, "dtSelectedEndDateTime");
            endDatePicker.SetBinding(DatePicker.TextColorProperty, "clrDateTimePickerText");
            endDatePicker.SetBinding(DatePicker.FontSizeProperty, "iLoggerSettingsTextFontSize");
            settingsInnerGrid.Children.Add(endDatePicker);

            var endTimePicker = new CustomTimePicker
            {
                BackgroundColor = (Color)GetStaticResource("OBDELIAThemeColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(endTimePicker, 2);
            Grid.SetColumn(endTimePicker, 2);
            endTimePicker.SetBinding(TimePicker.TimeProperty, "timeSpanSelectedEndTime");
            endTimePicker.SetBinding(TimePicker.TextColorProperty, "clrDateTimePickerText");
            endTimePicker.SetBinding(TimePicker.FontSizeProperty, "iLoggerSettingsTextFontSize");
            settingsInnerGrid.Children.Add(endTimePicker);

            var settingsErrorLabel = new Label
            {
                TextColor = Color.Red,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(settingsErrorLabel, 3);
            Grid.SetColumn(settingsErrorLabel, 0);
            Grid.SetColumnSpan(settingsErrorLabel, 3);
            settingsErrorLabel.SetBinding(Label.TextProperty, "sLoggingSettingsErrorMessage");
            settingsErrorLabel.SetBinding(Label.FontSizeProperty, "iLoggerSettingsTextFontSize");
            settingsInnerGrid.Children.Add(settingsErrorLabel);

            settingsFrame.Content = settingsInnerGrid;
            settingsGrid.Children.Add(settingsFrame);
            contentGrid.Children.Add(settingsGrid);
            mainGrid.Children.Add(contentGrid);

            mainGrid.Children.Add(CreateSeparator(4, LayoutOptions.End));

            // Start/stop button
            var buttonGrid = new Grid();
            Grid.SetRow(buttonGrid, 5);
            buttonGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var belowButtonRow = new RowDefinition();
            belowButtonRow.SetBinding(RowDefinition.HeightProperty, "iBelowButtonPadding");
            buttonGrid.RowDefinitions.Add(belowButtonRow);

            var startStopButton = CreateButton("sStartStopLoggerButtonLabel", "OnStartStopLoggingButtonClicked");
            Grid.SetRow(startStopButton, 0);
            startStopButton.SetBinding(VisualElement.IsEnabledProperty, "bAreLoggerSettingsValid");
            buttonGrid.Children.Add(startStopButton);

            mainGrid.Children.Add(buttonGrid);

            Content = mainGrid;
        }

        private object GetStaticResource(string key)
        {
            // Keys are looked up in the page dictionary first and then in the application-wide
            // one, so theme colors and styles can come from either level.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// The separator requests a height of 1 inside its 2-unit row. verticalOptions chooses the
        /// edge it sits on: Start for the two top separators and End for the one above the button
        /// row.
        /// </summary>
        private BoxView CreateSeparator(int row, LayoutOptions verticalOptions)
        {
            var separator = new BoxView
            {
                BackgroundColor = (Color)GetStaticResource("OBDELIASeperatorColor"),
                HeightRequest = 1,
                VerticalOptions = verticalOptions,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(separator, row);
            return separator;
        }

        /// <summary>
        /// Header labels always sit in row 0 and share one font-size path. The caller sets the text
        /// color and any column span.
        /// </summary>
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
        /// Status labels land in the 16-row status grid. Row 0 and row 15 are star padding, and
        /// titles sit at rows 1, 4, 7, 10 and 13. Each value sits in the row after its title, and
        /// rows 3, 6, 9 and 12 are 0.4-star gaps.
        /// </summary>
        private static Label CreateStatusLabel(int row, string textPath, string fontSizePath, bool isBold)
        {
            var label = new Label
            {
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            if (isBold)
            {
                label.FontAttributes = FontAttributes.Bold;
            }
            Grid.SetRow(label, row);
            label.SetBinding(Label.TextProperty, textPath);
            label.SetBinding(Label.FontSizeProperty, fontSizePath);
            return label;
        }

        private static Label CreateSettingsLabel(int row, string textPath)
        {
            var label = new Label
            {
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 0);
            label.SetBinding(Label.TextProperty, textPath);
            label.SetBinding(Label.FontSizeProperty, "iLoggerSettingsTextFontSize");
            return label;
        }

        /// <summary>
        /// Every picker goes in row 1. The minutes picker uses column 1 and the seconds picker
        /// column 2. SelectedIndex is bound, so the context holds an index into the bound list, not
        /// the chosen value.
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
            picker.SetValue(CustomPicker.ImageProperty, "ic_arrow_drop_down");
            return picker;
        }

        /// <summary>
        /// The command is bound by path, so the context must expose each given name, for example
        /// "OnStartStopLoggingButtonClicked", as a command property.
        /// </summary>
        private OBDELIAButton CreateButton(string textPath, string commandPath)
        {
            var button = new OBDELIAButton();
            button.SetBinding(Button.TextProperty, textPath);
            button.SetBinding(Button.FontSizeProperty, "iButtonFontSize");
            button.Style = (Style)GetStaticResource("OBDELIAButtonStyle");
            button.SetBinding(View.MarginProperty, "iMargin");
            button.SetBinding(Button.PaddingProperty, "iPadding");
            button.SetBinding(Button.BorderRadiusProperty, "iCornerRadius");
            button.SetBinding(Button.BorderWidthProperty, "iBorderWidth");
            button.SetBinding(Button.CommandProperty, commandPath);
            return button;
        }
    }
}
