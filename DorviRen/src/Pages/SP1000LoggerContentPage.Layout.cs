/*
 * Builds the logger page in code, with controls bound to view-model properties by name.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorviRen.Converters;
using DorviRen.Resources.CustomRenderers;
using DorviRen.ViewModels;

namespace DorviRen.Pages
{
    public partial class SP1000LoggerContentPage : BaseContentPage
    {
        /// <summary>
        /// InverseBoolean is registered first because a later binding looks it up by key.
        /// </summary>
        private void InitializeComponent()
        {
            this.Resources = new ResourceDictionary();
            this.Resources.Add("InverseBoolean", new InverseBooleanValueConverter());

            EnableBackButtonOverride = true;
            this.SetBinding(Page.TitleProperty, nameof(SP1000ReadingViewModel.sLoggerTabHeading));
            this.Icon = new OnPlatform<FileImageSource>
            {
                iOS = "TabIcon.png",
            };

            Grid mainGrid = new Grid();
            mainGrid.BackgroundColor = (Color)Application.Current.Resources["OBDELIABackGroundColor"];
            mainGrid.SetBinding(Grid.PaddingProperty, nameof(SP1000ReadingViewModel.paddingMainGrid));
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = 2 });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = 2 });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = 2 });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            BoxView BoxViewSperatorHeader = new BoxView();
            BoxViewSperatorHeader.BackgroundColor = (Color)Application.Current.Resources["OBDELIASeperatorColor"];
            BoxViewSperatorHeader.HeightRequest = 1;
            BoxViewSperatorHeader.VerticalOptions = LayoutOptions.Start;
            BoxViewSperatorHeader.HorizontalOptions = LayoutOptions.FillAndExpand;
            mainGrid.Children.Add(BoxViewSperatorHeader, 0, 0);

            Grid GridHeader = new Grid();
            RowDefinition rowHeader = new RowDefinition();
            rowHeader.SetBinding(RowDefinition.HeightProperty, nameof(SP1000ReadingViewModel.gridlengthHeaderLabelFontSize));
            GridHeader.RowDefinitions.Add(rowHeader);
            GridHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            GridHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            GridHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            GridHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            Label labelHeader = new Label();
            labelHeader.SetBinding(Label.TextProperty, nameof(SP1000ReadingViewModel.sDateTime));
            labelHeader.TextColor = Color.Black;
            labelHeader.VerticalOptions = LayoutOptions.Center;
            labelHeader.HorizontalOptions = LayoutOptions.Center;
            labelHeader.SetBinding(Label.FontSizeProperty, nameof(SP1000ReadingViewModel.iHeaderLabelFontSize));
            labelHeader.FontAttributes = FontAttributes.Bold;
            GridHeader.Children.Add(labelHeader, 0, 0);
            Grid.SetColumnSpan(labelHeader, 2);

            Label labelBattery = new Label();
            labelBattery.SetBinding(Label.TextProperty, nameof(SP1000ReadingViewModel.sBatteryLabel));
            labelBattery.TextColor = Color.Black;
            labelBattery.VerticalOptions = LayoutOptions.Center;
            labelBattery.HorizontalOptions = LayoutOptions.Center;
            labelBattery.SetBinding(Label.FontSizeProperty, nameof(SP1000ReadingViewModel.iHeaderLabelFontSize));
            labelBattery.FontAttributes = FontAttributes.Bold;
            GridHeader.Children.Add(labelBattery, 2, 0);

            Label labelBatteryPercentage = new Label();
            labelBatteryPercentage.SetBinding(Label.TextProperty, nameof(SP1000ReadingViewModel.sBatteryPercentage));
            labelBatteryPercentage.SetBinding(Label.TextColorProperty, nameof(SP1000ReadingViewModel.ColorBatteryPercentage));
            labelBatteryPercentage.VerticalOptions = LayoutOptions.Center;
            labelBatteryPercentage.HorizontalOptions = LayoutOptions.Center;
            labelBatteryPercentage.SetBinding(Label.FontSizeProperty, nameof(SP1000ReadingViewModel.iHeaderLabelFontSize));
            labelBatteryPercentage.FontAttributes = FontAttributes.Bold;
            GridHeader.Children.Add(labelBatteryPercentage, 3, 0);

            mainGrid.Children.Add(GridHeader, 0, 1);

            BoxView BoxViewSperatorBelowHeader = new BoxView();
            BoxViewSperatorBelowHeader.BackgroundColor = (Color)Application.Current.Resources["OBDELIASeperatorColor"];
            BoxViewSperatorBelowHeader.HeightRequest = 1;
            BoxViewSperatorBelowHeader.VerticalOptions = LayoutOptions.Start;
            BoxViewSperatorBelowHeader.HorizontalOptions = LayoutOptions.FillAndExpand;
            mainGrid.Children.Add(BoxViewSperatorBelowHeader, 0, 2);

            Grid GridFooter = new Grid();
            GridFooter.RowSpacing = 0;
            GridFooter.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            GridFooter.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.01, GridUnitType.Star) });
            RowDefinition rowLoggingStarted = new RowDefinition();
            rowLoggingStarted.SetBinding(RowDefinition.HeightProperty, nameof(SP1000ReadingViewModel.rowHeightLoggingStartedDisplay));
            GridFooter.RowDefinitions.Add(rowLoggingStarted);
            RowDefinition rowLoggingStopped = new RowDefinition();
            rowLoggingStopped.SetBinding(RowDefinition.HeightProperty, nameof(SP1000ReadingViewModel.rowHeightLoggingStoppedDisplay));
            GridFooter.RowDefinitions.Add(rowLoggingStopped);

            Label labelLoggerStatus = new Label();
            labelLoggerStatus.SetBinding(Label.TextProperty, nameof(SP1000ReadingViewModel.sLoggerTitle));
            labelLoggerStatus.TextColor = Color.Black;
            labelLoggerStatus.VerticalOptions = LayoutOptions.FillAndExpand;
            labelLoggerStatus.HorizontalOptions = LayoutOptions.FillAndExpand;
            labelLoggerStatus.HorizontalTextAlignment = TextAlignment.Center;
            labelLoggerStatus.VerticalTextAlignment = TextAlignment.Center;
            labelLoggerStatus.SetBinding(Label.FontSizeProperty, nameof(SP1000ReadingViewModel.iLoggerTitleFontSize));
            labelLoggerStatus.FontAttributes = FontAttributes.Bold;
            GridFooter.Children.Add(labelLoggerStatus, 0, 0);

            Frame frameLoggingStatus = new Frame();
            frameLoggingStatus.Padding = new Thickness(0);
            frameLoggingStatus.BorderColor = (Color)Application.Current.Resources["OBDELIAThemeColor"];
            frameLoggingStatus.BackgroundColor = (Color)Application.Current.Resources["OBDELIAReadingBackGroundColor"];
            frameLoggingStatus.SetBinding(Frame.CornerRadiusProperty, nameof(SP1000ReadingViewModel.iCornerRadius));
            frameLoggingStatus.SetBinding(IsVisibleProperty, nameof(SP1000ReadingViewModel.bLoggerRunning));

            Grid gridFrameLoggingStatus = new Grid();
            gridFrameLoggingStatus.HorizontalOptions = LayoutOptions.FillAndExpand;
            gridFrameLoggingStatus.VerticalOptions = LayoutOptions.FillAndExpand;
            gridFrameLoggingStatus.RowSpacing = 0;
            gridFrameLoggingStatus.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            gridFrameLoggingStatus.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridFrameLoggingStatus.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridFrameLoggingStatus.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.4, GridUnitType.Star) });
            gridFrameLoggingStatus.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridFrameLoggingStatus.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridFrameLoggingStatus.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.4, GridUnitType.Star) });
            gridFrameLoggingStatus.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridFrameLoggingStatus.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridFrameLoggingStatus.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.4, GridUnitType.Star) });
            gridFrameLoggingStatus.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridFrameLoggingStatus.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridFrameLoggingStatus.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.4, GridUnitType.Star) });
            gridFrameLoggingStatus.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridFrameLoggingStatus.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridFrameLoggingStatus.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            Label labelLogCountInfoTitle = new Label();
            labelLogCountInfoTitle.SetBinding(Label.TextProperty, nameof(SP1000ReadingViewModel.sLogCountInfoTitle));
            labelLogCountInfoTitle.TextColor = Color.White;
            labelLogCountInfoTitle.VerticalOptions = LayoutOptions.FillAndExpand;
            labelLogCountInfoTitle.HorizontalOptions = LayoutOptions.FillAndExpand;
            labelLogCountInfoTitle.HorizontalTextAlignment = TextAlignment.Center;
            labelLogCountInfoTitle.VerticalTextAlignment = TextAlignment.Center;
            labelLogCountInfoTitle.SetBinding(Label.FontSizeProperty, nameof(SP1000ReadingViewModel.iLoggingStatusTitleTextFontSize));
            labelLogCountInfoTitle.FontAttributes = FontAttributes.Bold;
            gridFrameLoggingStatus.Children.Add(labelLogCountInfoTitle, 0, 1);

            Label labelLogCountInfo = new Label();
            labelLogCountInfo.SetBinding(Label.TextProperty, nameof(SP1000ReadingViewModel.sLogCountInfo));
            labelLogCountInfo.TextColor = Color.White;
            labelLogCountInfo.VerticalOptions = LayoutOptions.FillAndExpand;
            labelLogCountInfo.HorizontalOptions = LayoutOptions.FillAndExpand;
            labelLogCountInfo.HorizontalTextAlignment = TextAlignment.Center;
            labelLogCountInfo.VerticalTextAlignment = TextAlignment.Center;
            labelLogCountInfo.SetBinding(Label.FontSizeProperty, nameof(SP1000ReadingViewModel.iLoggingStatusInfoTextFontSize));
            gridFrameLoggingStatus.Children.Add(labelLogCountInfo, 0, 2);

            Label labelLoggingElaspedTimeTitle = new Label();
            labelLoggingElaspedTimeTitle.SetBinding(Label.TextProperty, nameof(SP1000ReadingViewModel.sLoggingElaspedTimeTitle));
            labelLoggingElaspedTimeTitle.TextColor = Color.White;
            labelLoggingElaspedTimeTitle.VerticalOptions = LayoutOptions.FillAndExpand;
            labelLoggingElaspedTimeTitle.HorizontalOptions = LayoutOptions.FillAndExpand;
            labelLoggingElaspedTimeTitle.HorizontalTextAlignment = TextAlignment.Center;
            labelLoggingElaspedTimeTitle.VerticalTextAlignment = TextAlignment.Center;
            labelLoggingElaspedTimeTitle.SetBinding(Label.FontSizeProperty, nameof(SP1000ReadingViewModel.iLoggingStatusTitleTextFontSize));
            labelLoggingElaspedTimeTitle.FontAttributes = FontAttributes.Bold;
            gridFrameLoggingStatus.Children.Add(labelLoggingElaspedTimeTitle, 0, 4);

            Label labelLoggingElaspedTime = new Label();
            labelLoggingElaspedTime.SetBinding(Label.TextProperty, nameof(SP1000ReadingViewModel.sLoggingElaspedTime));
            labelLoggingElaspedTime.TextColor = Color.White;
            labelLoggingElaspedTime.VerticalOptions = LayoutOptions.FillAndExpand;
            labelLoggingElaspedTime.HorizontalOptions = LayoutOptions.FillAndExpand;
            labelLoggingElaspedTime.HorizontalTextAlignment = TextAlignment.Center;
            labelLoggingElaspedTime.VerticalTextAlignment = TextAlignment.Center;
            labelLoggingElaspedTime.SetBinding(Label.FontSizeProperty, nameof(SP1000ReadingViewModel.iLoggingStatusInfoTextFontSize));
            gridFrameLoggingStatus.Children.Add(labelLoggingElaspedTime, 0, 5);

            Label labelLoggingTimeLeftTitle = new Label();
            labelLoggingTimeLeftTitle.SetBinding(Label.TextProperty, nameof(SP1000ReadingViewModel.sLoggingTimeLeftTitle));
            labelLoggingTimeLeftTitle.TextColor = Color.White;
            labelLoggingTimeLeftTitle.VerticalOptions = LayoutOptions.FillAndExpand;
            labelLoggingTimeLeftTitle.HorizontalOptions = LayoutOptions.FillAndExpand;
            labelLoggingTimeLeftTitle.HorizontalTextAlignment = TextAlignment.Center;
            labelLoggingTimeLeftTitle.VerticalTextAlignment = TextAlignment.Center;
            labelLoggingTimeLeftTitle.SetBinding(Label.FontSizeProperty, nameof(SP1000ReadingViewModel.iLoggingStatusTitleTextFontSize));
            labelLoggingTimeLeftTitle.FontAttributes = FontAttributes.Bold;
            gridFrameLoggingStatus.Children.Add(labelLoggingTimeLeftTitle, 0, 7);

            Label labelLoggingTimeLeft = new Label();
            labelLoggingTimeLeft.SetBinding(Label.TextProperty, nameof(SP1000ReadingViewModel.sLoggingTimeLeft));
            labelLoggingTimeLeft.TextColor = Color.White;
            labelLoggingTimeLeft.VerticalOptions = LayoutOptions.FillAndExpand;
            labelLoggingTimeLeft.HorizontalOptions = LayoutOptions.FillAndExpand;
            labelLoggingTimeLeft.HorizontalTextAlignment = TextAlignment.Center;
            labelLoggingTimeLeft.VerticalTextAlignment = TextAlignment.Center;
            labelLoggingTimeLeft.SetBinding(Label.FontSizeProperty, nameof(SP1000ReadingViewModel.iLoggingStatusInfoTextFontSize));
            gridFrameLoggingStatus.Children.Add(labelLoggingTimeLeft, 0, 8);

            Label labelLoggingIntervalTitle = new Label();
            labelLoggingIntervalTitle.SetBinding(Label.TextProperty, nameof(SP1000ReadingViewModel.sLoggingIntervalTitle));
            labelLoggingIntervalTitle.TextColor = Color.White;
            labelLoggingIntervalTitle.VerticalOptions = LayoutOptions.FillAndExpand;
            labelLoggingIntervalTitle.HorizontalOptions = LayoutOptions.FillAndExpand;
            labelLoggingIntervalTitle.HorizontalTextAlignment = TextAlignment.Center;
            labelLoggingIntervalTitle.VerticalTextAlignment = TextAlignment.Center;
            labelLoggingIntervalTitle.SetBinding(Label.FontSizeProperty, nameof(SP1000ReadingViewModel.iLoggingStatusTitleTextFontSize));
            labelLoggingIntervalTitle.FontAttributes = FontAttributes.Bold;
            gridFrameLoggingStatus.Children.Add(labelLoggingIntervalTitle, 0, 10);

            Label labelLoggingInterval = new Label();
            labelLoggingInterval.SetBinding(Label.TextProperty, nameof(SP1000ReadingViewModel.sLoggingInterval));
            labelLoggingInterval.TextColor = Color.White;
            labelLoggingInterval.VerticalOptions = LayoutOptions.FillAndExpand;
            labelLoggingInterval.HorizontalOptions = LayoutOptions.FillAndExpand;
            labelLoggingInterval.HorizontalTextAlignment = TextAlignment.Center;
            labelLoggingInterval.VerticalTextAlignment = TextAlignment.Center;
            labelLoggingInterval.SetBinding(Label.FontSizeProperty, nameof(SP1000ReadingViewModel.iLoggingStatusInfoTextFontSize));
            gridFrameLoggingStatus.Children.Add(labelLoggingInterval, 0, 11);

            Label labelExpectedLogEndDateTimeTitle = new Label();
            labelExpectedLogEndDateTimeTitle.SetBinding(Label.TextProperty, nameof(SP1000ReadingViewModel.sExpectedLogEndDateTimeTitle));
            labelExpectedLogEndDateTimeTitle.TextColor = Color.White;
            labelExpectedLogEndDateTimeTitle.VerticalOptions = LayoutOptions.FillAndExpand;
            labelExpectedLogEndDateTimeTitle.HorizontalOptions = LayoutOptions.FillAndExpand;
            labelExpectedLogEndDateTimeTitle.HorizontalTextAlignment = TextAlignment.Center;
            labelExpectedLogEndDateTimeTitle.VerticalTextAlignment = TextAlignment.Center;
            labelExpectedLogEndDateTimeTitle.SetBinding(Label.FontSizeProperty, nameof(SP1000ReadingViewModel.iLoggingStatusTitleTextFontSize));
            labelExpectedLogEndDateTimeTitle.FontAttributes = FontAttributes.Bold;
            gridFrameLoggingStatus.Children.Add(labelExpectedLogEndDateTimeTitle, 0, 13);

            Label labelExpectedLogEndDateTime = new Label();
            labelExpectedLogEndDateTime.SetBinding(Label.TextProperty, nameof(SP1000ReadingViewModel.sExpectedLogEndDateTime));
            labelExpectedLogEndDateTime.TextColor = Color.White;
            labelExpectedLogEndDateTime.VerticalOptions = LayoutOptions.FillAndExpand;
            labelExpectedLogEndDateTime.HorizontalOptions = LayoutOptions.FillAndExpand;
            labelExpectedLogEndDateTime.HorizontalTextAlignment = TextAlignment.Center;
            labelExpectedLogEndDateTime.VerticalTextAlignment = TextAlignment.Center;
            labelExpectedLogEndDateTime.SetBinding(Label.FontSizeProperty, nameof(SP1000ReadingViewModel.iLoggingStatusInfoTextFontSize));
            gridFrameLoggingStatus.Children.Add(labelExpectedLogEndDateTime, 0, 14);

            frameLoggingStatus.Content = gridFrameLoggingStatus;

            GridFooter.Children.Add(frameLoggingStatus, 0, 2);

            Grid gridLoggerControls = new Grid();
            gridLoggerControls.HorizontalOptions = LayoutOptions.FillAndExpand;
            gridLoggerControls.VerticalOptions = LayoutOptions.FillAndExpand;
            gridLoggerControls.SetBinding(IsVisibleProperty, new Binding(nameof(SP1000ReadingViewModel.bLoggerRunning), converter: (IValueConverter)this.Resources["InverseBoolean"]));
            gridLoggerControls.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridLoggerControls.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            Frame gridFrameLoggingInterval = new Frame();
            gridFrameLoggingInterval.BorderColor = (Color)Application.Current.Resources["OBDELIAThemeColor"];
            gridFrameLoggingInterval.BackgroundColor = (Color)Application.Current.Resources["OBDELIAReadingBackGroundColor"];
            gridFrameLoggingInterval.SetBinding(Frame.CornerRadiusProperty, nameof(SP1000ReadingViewModel.iCornerRadius));
            gridFrameLoggingInterval.SetBinding(IsVisibleProperty, nameof(SP1000ReadingViewModel.bLogDataAvailableForDownload));

            StackLayout stackLayoutDownloadLog = new StackLayout();
            stackLayoutDownloadLog.Orientation = StackOrientation.Vertical;

            Label labelDownloadAvailableTitle = new Label();
            labelDownloadAvailableTitle.SetBinding(Label.TextProperty, nameof(SP1000ReadingViewModel.sDownloadAvailableTitle));
            labelDownloadAvailableTitle.TextColor = Color.White;
            labelDownloadAvailableTitle.VerticalOptions = LayoutOptions.FillAndExpand;
            labelDownloadAvailableTitle.HorizontalOptions = LayoutOptions.FillAndExpand;
            labelDownloadAvailableTitle.HorizontalTextAlignment = TextAlignment.Center;
            labelDownloadAvailableTitle.VerticalTextAlignment = TextAlignment.Center;
            labelDownloadAvailableTitle.SetBinding(Label.FontSizeProperty, nameof(SP1000ReadingViewModel.iDownloadAvailableTitleFontSize));

            stackLayoutDownloadLog.Children.Add(labelDownloadAvailableTitle);

            OBDELIAButton buttonDownloadLogAndCreateReport = new OBDELIAButton();
            buttonDownloadLogAndCreateReport.SetBinding(Button.TextProperty, nameof(SP1000ReadingViewModel.sDownloadLogAndCreateReportTitle));
            buttonDownloadLogAndCreateReport.SetBinding(Button.FontSizeProperty, nameof(SP1000ReadingViewModel.iButtonFontSize));
            buttonDownloadLogAndCreateReport.Style = (Style)Application.Current.Resources["OBDELIAButtonStyle"];
            buttonDownloadLogAndCreateReport.SetBinding(Button.MarginProperty, nameof(SP1000ReadingViewModel.iMargin));
            buttonDownloadLogAndCreateReport.SetBinding(Button.PaddingProperty, nameof(SP1000ReadingViewModel.iPadding));
            buttonDownloadLogAndCreateReport.SetBinding(Button.BorderRadiusProperty, nameof(SP1000ReadingViewModel.iCornerRadius));
            buttonDownloadLogAndCreateReport.SetBinding(Button.BorderWidthProperty, nameof(SP1000ReadingViewModel.iBorderWidth));
            buttonDownloadLogAndCreateReport.SetBinding(Button.CommandProperty, nameof(SP1000ReadingViewModel.OnDownloadLogAndCreateReportButtonClicked));
            stackLayoutDownloadLog.Children.Add(buttonDownloadLogAndCreateReport);

            gridFrameLoggingInterval.SetValue(ContentView.ContentProperty, stackLayoutDownloadLog);

            gridLoggerControls.Children.Add(gridFrameLoggingInterval, 0, 0);

            Frame frameLoggingSettings = new Frame();
            frameLoggingSettings.BorderColor = (Color)Application.Current.Resources["OBDELIAThemeColor"];
            frameLoggingSettings.BackgroundColor = (Color)Application.Current.Resources["OBDELIABackGroundColor"];
            frameLoggingSettings.SetBinding(Frame.CornerRadiusProperty, nameof(SP1000ReadingViewModel.iCornerRadius));

            Grid gridFrameLoggingSettings = new Grid();
            gridFrameLoggingSettings.HorizontalOptions = LayoutOptions.FillAndExpand;
            gridFrameLoggingSettings.VerticalOptions = LayoutOptions.FillAndExpand;
            gridFrameLoggingSettings.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            gridFrameLoggingSettings.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            gridFrameLoggingSettings.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            gridFrameLoggingSettings.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            gridFrameLoggingSettings.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridFrameLoggingSettings.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridFrameLoggingSettings.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            Label labelSettingsHeader = new Label();
            labelSettingsHeader.SetBinding(Label.TextProperty, nameof(SP1000ReadingViewModel.sLoggerSettingsTitle));
            labelSettingsHeader.TextColor = Color.Black;
            labelSettingsHeader.VerticalOptions = LayoutOptions.FillAndExpand;
            labelSettingsHeader.HorizontalOptions = LayoutOptions.FillAndExpand;
            labelSettingsHeader.HorizontalTextAlignment = TextAlignment.Center;
            labelSettingsHeader.VerticalTextAlignment = TextAlignment.Start;
            labelSettingsHeader.SetBinding(Label.FontSizeProperty, nameof(SP1000ReadingViewModel.iLoggerSettingsTitleFontSize));
            labelSettingsHeader.FontAttributes = FontAttributes.Bold;

            gridFrameLoggingSettings.Children.Add(labelSettingsHeader,0,0);
            Grid.SetColumnSpan(labelSettingsHeader,3);

            Label labelIntervalTitle = new Label();
            labelIntervalTitle.SetBinding(Label.TextProperty, nameof(SP1000ReadingViewModel.sIntervalTitle));
            labelIntervalTitle.TextColor = Color.Black;
            labelIntervalTitle.VerticalOptions = LayoutOptions.FillAndExpand;
            labelIntervalTitle.HorizontalOptions = LayoutOptions.FillAndExpand;
            labelIntervalTitle.HorizontalTextAlignment = TextAlignment.Start;
            labelIntervalTitle.VerticalTextAlignment = TextAlignment.Center;
            labelIntervalTitle.SetBinding(Label.FontSizeProperty, nameof(SP1000ReadingViewModel.iLoggerSettingsTextFontSize));
            gridFrameLoggingSettings.Children.Add(labelIntervalTitle,0,1);

            CustomPicker pickerLoggerMinsInterval = new CustomPicker();
            pickerLoggerMinsInterval.Title = "Select Minutes";
            pickerLoggerMinsInterval.SetBinding(Picker.TitleColorProperty, nameof(SP1000ReadingViewModel.pickerTitleColor));
            pickerLoggerMinsInterval.SetBinding(Picker.FontSizeProperty, nameof(SP1000ReadingViewModel.iPickerLabelFontSize));
            pickerLoggerMinsInterval.SetBinding(Picker.ItemsSourceProperty, nameof(SP1000ReadingViewModel.listLoggerMinsInterval));
            pickerLoggerMinsInterval.SetBinding(Picker.SelectedIndexProperty, nameof(SP1000ReadingViewModel.iLoggerIntervalMins));
            pickerLoggerMinsInterval.SetValue(CustomPicker.ImageProperty, "ic_arrow_drop_down");
            pickerLoggerMinsInterval.HorizontalOptions = LayoutOptions.FillAndExpand;
            pickerLoggerMinsInterval.VerticalOptions = LayoutOptions.FillAndExpand;
            gridFrameLoggingSettings.Children.Add(pickerLoggerMinsInterval,1,1);

            CustomPicker pickerLoggerSecsInterval = new CustomPicker();
            pickerLoggerSecsInterval.Title = "Select Seconds";
            pickerLoggerSecsInterval.SetBinding(Picker.TitleColorProperty, nameof(SP1000ReadingViewModel.pickerTitleColor));
            pickerLoggerSecsInterval.SetBinding(Picker.FontSizeProperty, nameof(SP1000ReadingViewModel.iPickerLabelFontSize));
            pickerLoggerSecsInterval.SetBinding(Picker.ItemsSourceProperty, nameof(SP1000ReadingViewModel.listLoggerSecsInterval));
            pickerLoggerSecsInterval.SetBinding(Picker.SelectedIndexProperty, nameof(SP1000ReadingViewModel.iLoggerIntervalSecs));
            pickerLoggerSecsInterval.SetValue(CustomPicker.ImageProperty, "ic_arrow_drop_down");
            pickerLoggerSecsInterval.HorizontalOptions = LayoutOptions.FillAndExpand;
            pickerLoggerSecsInterval.VerticalOptions = LayoutOptions.FillAndExpand;
            gridFrameLoggingSettings.Children.Add(pickerLoggerSecsInterval,2,1);

            Label labelEndDateTime = new Label();
            labelEndDateTime.SetBinding(Label.TextProperty, nameof(SP1000ReadingViewModel.sEndDateTimeTitle));
            labelEndDateTime.TextColor = Color.Black;
            labelEndDateTime.VerticalOptions = LayoutOptions.FillAndExpand;
            labelEndDateTime.HorizontalOptions = LayoutOptions.FillAndExpand;
            labelEndDateTime.HorizontalTextAlignment = TextAlignment.Start;
            labelEndDateTime.VerticalTextAlignment = TextAlignment.Center;
            labelEndDateTime.SetBinding(Label.FontSizeProperty, nameof(SP1000ReadingViewModel.iLoggerSettingsTextFontSize));
            gridFrameLoggingSettings.Children.Add(labelEndDateTime,0,2);

            CustomDatePicker datePickerLoggingEndDate = new CustomDatePicker();
            datePickerLoggingEndDate.SetBinding(DatePicker.DateProperty, nameof(SP1000ReadingViewModel.dtSelectedEndDateTime));
            datePickerLoggingEndDate.SetValue(DatePicker.FormatProperty, "D");
            datePickerLoggingEndDate.SetValue(DatePicker.BackgroundColorProperty, (Color)Application.Current.Resources["OBDELIAThemeColor"]);
            datePickerLoggingEndDate.HorizontalOptions = LayoutOptions.FillAndExpand;
            datePickerLoggingEndDate.SetBinding(DatePicker.TextColorProperty, nameof(SP1000ReadingViewModel.clrDateTimePickerText));
            datePickerLoggingEndDate.SetBinding(DatePicker.FontSizeProperty, nameof(SP1000ReadingViewModel.iLoggerSettingsTextFontSize));
            gridFrameLoggingSettings.Children.Add(datePickerLoggingEndDate, 1, 2);

            CustomTimePicker timePickerLoggingEndTime = new CustomTimePicker();
            timePickerLoggingEndTime.SetBinding(TimePicker.TimeProperty, nameof(SP1000ReadingViewModel.timeSpanSelectedEndTime));
            timePickerLoggingEndTime.SetValue(TimePicker.BackgroundColorProperty, (Color)Application.Current.Resources["OBDELIAThemeColor"]);
            timePickerLoggingEndTime.HorizontalOptions = LayoutOptions.FillAndExpand;
            timePickerLoggingEndTime.SetBinding(TimePicker.TextColorProperty, nameof(SP1000ReadingViewModel.clrDateTimePickerText));
            timePickerLoggingEndTime.SetBinding(TimePicker.FontSizeProperty, nameof(SP1000ReadingViewModel.iLoggerSettingsTextFontSize));
            gridFrameLoggingSettings.Children.Add(timePickerLoggingEndTime, 2, 2);

            Label labelLoggingSettingsErrorMessage = new Label();
            labelLoggingSettingsErrorMessage.SetBinding(Label.TextProperty, nameof(SP1000ReadingViewModel.sLoggingSettingsErrorMessage));
            labelLoggingSettingsErrorMessage.TextColor = Color.Red;
            labelLoggingSettingsErrorMessage.VerticalOptions = LayoutOptions.FillAndExpand;
            labelLoggingSettingsErrorMessage.HorizontalOptions = LayoutOptions.FillAndExpand;
            labelLoggingSettingsErrorMessage.HorizontalTextAlignment = TextAlignment.Center;
            labelLoggingSettingsErrorMessage.VerticalTextAlignment = TextAlignment.Center;
            labelLoggingSettingsErrorMessage.SetBinding(Label.FontSizeProperty, nameof(SP1000ReadingViewModel.iLoggerSettingsTextFontSize));
            gridFrameLoggingSettings.Children.Add(labelLoggingSettingsErrorMessage,0,3);
            Grid.SetColumnSpan(labelLoggingSettingsErrorMessage,3);

            frameLoggingSettings.Content = gridFrameLoggingSettings;

            gridLoggerControls.Children.Add(frameLoggingSettings, 0, 1);

            GridFooter.Children.Add(gridLoggerControls, 0, 3);

            mainGrid.Children.Add(GridFooter, 0, 3);

            BoxView BoxViewSperatorBelowLogView = new BoxView();
            BoxViewSperatorBelowLogView.BackgroundColor = (Color)Application.Current.Resources["OBDELIASeperatorColor"];
            BoxViewSperatorBelowLogView.HeightRequest = 1;
            BoxViewSperatorBelowLogView.VerticalOptions = LayoutOptions.End;
            BoxViewSperatorBelowLogView.HorizontalOptions = LayoutOptions.FillAndExpand;
            mainGrid.Children.Add(BoxViewSperatorBelowLogView, 0, 4);

            Grid gridbottom = new Grid();
            gridbottom.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinition rowBelowButton = new RowDefinition();
            rowBelowButton.SetBinding(RowDefinition.HeightProperty, nameof(SP1000ReadingViewModel.iBelowButtonPadding));
            gridbottom.RowDefinitions.Add(rowBelowButton);

            OBDELIAButton buttonStartStopLogger = new OBDELIAButton();
            buttonStartStopLogger.SetValue(Grid.RowProperty, 0);
            buttonStartStopLogger.SetBinding(Button.TextProperty, nameof(SP1000ReadingViewModel.sStartStopLoggerButtonLabel));
            buttonStartStopLogger.SetBinding(Button.FontSizeProperty, nameof(SP1000ReadingViewModel.iButtonFontSize));
            buttonStartStopLogger.Style = (Style)Application.Current.Resources["OBDELIAButtonStyle"];
            buttonStartStopLogger.SetBinding(Button.MarginProperty, nameof(SP1000ReadingViewModel.iMargin));
            buttonStartStopLogger.SetBinding(Button.PaddingProperty, nameof(SP1000ReadingViewModel.iPadding));
            buttonStartStopLogger.SetBinding(Button.BorderRadiusProperty, nameof(SP1000ReadingViewModel.iCornerRadius));
            buttonStartStopLogger.SetBinding(Button.BorderWidthProperty, nameof(SP1000ReadingViewModel.iBorderWidth));
            buttonStartStopLogger.SetBinding(Button.CommandProperty, nameof(SP1000ReadingViewModel.OnStartStopLoggingButtonClicked));
            buttonStartStopLogger.SetBinding(Button.IsEnabledProperty, nameof(SP1000ReadingViewModel.bAreLoggerSettingsValid));

            gridbottom.Children.Add(buttonStartStopLogger);

            mainGrid.Children.Add(gridbottom, 0, 5);

            Content = mainGrid;
        }
    }
}
