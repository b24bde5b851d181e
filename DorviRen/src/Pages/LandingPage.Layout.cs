/*
 * Builds the landing page in code as a 10-row by 4-column grid of image buttons, each with a label
 * in the row below, plus a scan button in the centre. Each control takes its text, sizes, colours,
 * enabled state and command from binding paths on the page's binding context. Styles are looked up
 * in page resources first, then application resources.
 */
using DorviRen.Resources.CustomRenderers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
	public partial class LandingPage : BaseContentPage
	{
		/// <summary>
		/// Rows alternate 5-star button rows and 2-star label rows. The scan layout spans rows 2–7
		/// and columns 1–2, so the side buttons in those rows sit only in columns 0 and 3.
		/// </summary>
		private void InitializeComponent()
		{
			SetValue(BaseContentPage.EnableBackButtonOverrideProperty, false);
			this.SetBinding(Page.TitleProperty, "sPageTitle");

			Grid mainGrid = new Grid();
			mainGrid.BackgroundColor = (Color)GetStaticResource("OBDELIABackGroundColor");
			mainGrid.SetBinding(Xamarin.Forms.Layout.PaddingProperty, "paddingMainGrid");

			for (int i = 0; i < 5; i++)
			{
				mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5, GridUnitType.Star) });
				mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
			}
			for (int i = 0; i < 4; i++)
			{
				mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			}

			mainGrid.Children.Add(CreateMenuButton(0, 0, "jobmanagement.png", "SettingsData.bJobsEnabled", "OnJobsButtonClicked", "JobsButtonBackground"));
			mainGrid.Children.Add(CreateMenuLabel(1, 0, "sJobManagementLabel", true));
			mainGrid.Children.Add(CreateMenuButton(0, 1, "website.png", "SettingsData.bWebsiteEnabled", "OnWebsiteButtonClicked", "WebsiteButtonBackground"));
			mainGrid.Children.Add(CreateMenuLabel(1, 1, "sWebsiteLabel", false));
			mainGrid.Children.Add(CreateMenuButton(0, 2, "customerportal.png", "SettingsData.bCustomerPortalEnabled", "OnCustomerPortalButtonClicked", "CustomerPortalButtonBackground"));
			mainGrid.Children.Add(CreateMenuLabel(1, 2, "sCustomerPortalLabel", true));
			mainGrid.Children.Add(CreateMenuButton(0, 3, "gear.png", "SettingsData.bSettingsEnabled", "OnSettingsButtonClicked", "SettingsButtonBackground"));
			mainGrid.Children.Add(CreateMenuLabel(1, 3, "sSettingsLabel", true));

			StackLayout scanLayout = new StackLayout();
			Grid.SetRow(scanLayout, 2);
			Grid.SetRowSpan(scanLayout, 6);
			Grid.SetColumn(scanLayout, 1);
			Grid.SetColumnSpan(scanLayout, 2);
			scanLayout.VerticalOptions = LayoutOptions.Fill;
			scanLayout.Padding = new Thickness(0, 0, 0, 30);

			OBDELIAButton scanButton = new OBDELIAButton();
			scanButton.Style = (Style)GetStaticResource("OBDELIAButtonStyle");
			scanButton.SetBinding(View.MarginProperty, "iMargin");
			scanButton.SetBinding(Button.PaddingProperty, "iPadding");
			scanButton.SetBinding(Button.BorderRadiusProperty, "iCornerRadius");
			scanButton.SetBinding(Button.BorderWidthProperty, "iBorderWidth");
			scanButton.SetBinding(Button.CommandProperty, "OnScanButtonClicked");
			scanButton.SetBinding(Button.TextProperty, "sScanButtonLabel");
			scanButton.SetBinding(Button.FontSizeProperty, "iScanFontSize");
			scanButton.SetBinding(VisualElement.BackgroundColorProperty, "ScanButtonBackground");
			scanLayout.Children.Add(scanButton);
			mainGrid.Children.Add(scanLayout);

			mainGrid.Children.Add(CreateMenuButton(2, 0, "userguides.png", "SettingsData.bUserGuidesEnabled", "OnUserGuidesButtonClicked", "UserGuidesButtonBackground"));
			mainGrid.Children.Add(CreateMenuLabel(3, 0, "sUserGuidesLabel", true));
			mainGrid.Children.Add(CreateMenuButton(4, 0, "gasrate.png", "SettingsData.bGasRateEnabled", "OnGasRateButtonClicked", "GasRateButtonBackground"));
			mainGrid.Children.Add(CreateMenuLabel(5, 0, "sGasRateLabel", true));
			mainGrid.Children.Add(CreateMenuButton(6, 0, "energy.png", "SettingsData.bEnergyEnabled", "OnEnergyButtonClicked", "EnergyButtonBackground"));
			mainGrid.Children.Add(CreateMenuLabel(7, 0, "sEnergyLabel", true));
			mainGrid.Children.Add(CreateMenuButton(2, 3, "refrigeration.png", "SettingsData.bRefrigerationEnabled", "OnRefrigerationButtonClicked", "RefrigerationButtonBackground"));
			mainGrid.Children.Add(CreateMenuLabel(3, 3, "sRefrigerationLabel", true));
			mainGrid.Children.Add(CreateMenuButton(4, 3, "coolandheat.png", "SettingsData.bCoolAndHeatEnabled", "OnCoolAndHeatButtonClicked", "CoolAndHeatButtonBackground"));
			mainGrid.Children.Add(CreateMenuLabel(5, 3, "sCoolAndHeatLabel", true));
			mainGrid.Children.Add(CreateMenuButton(6, 3, "ambientair.png", "SettingsData.bAmbientAirEnabled", "OnAmbientAirButtonClicked", "AmbientAirButtonBackground"));
			mainGrid.Children.Add(CreateMenuLabel(7, 3, "sAmbientAirLabel", true));
			mainGrid.Children.Add(CreateMenuButton(8, 0, "boilermanuals.png", "SettingsData.bBoilerManualsEnabled", "OnBoilerManualsButtonClicked", "BoilerManualsButtonBackground"));
			mainGrid.Children.Add(CreateMenuLabel(9, 0, "sBoilerManualsLabel", true));
			mainGrid.Children.Add(CreateMenuButton(8, 1, "pipesizing.png", "SettingsData.bPipeSizingEnabled", "OnPipeSizingButtonClicked", "PipeSizingButtonBackground"));
			mainGrid.Children.Add(CreateMenuLabel(9, 1, "sPipeSizingLabel", true));
			mainGrid.Children.Add(CreateMenuButton(8, 2, "ambientair.png", "SettingsData.bMultiRoomEnabled", "OnMultiRoomButtonClicked", "MultiRoomButtonBackground"));
			mainGrid.Children.Add(CreateMenuLabel(9, 2, "sMultiRoomLabel", true));

			ImageButton aboutButton = CreateMenuButton(8, 3, "icon.png", "SettingsData.bAboutEnabled", "OnAboutButtonClicked", "AboutButtonBackground");
			aboutButton.AutomationId = "AboutButton";
			aboutButton.Pressed += OnAboutButtonPressed;
			aboutButton.Released += OnAboutButtonReleased;
			mainGrid.Children.Add(aboutButton);
			mainGrid.Children.Add(CreateMenuLabel(9, 3, "sAboutLabel", true));

			Content = mainGrid;
		}

		private ImageButton CreateMenuButton(int row, int column, string imageSource, string enabledPath, string commandPath, string backgroundPath)
		{
			ImageButton button = new ImageButton();
			Grid.SetRow(button, row);
			Grid.SetColumn(button, column);
			button.Source = ImageSource.FromFile(imageSource);
			button.Style = (Style)GetStaticResource("OBDELIAImageButtonStyle");
			button.SetBinding(View.MarginProperty, "iMargin");
			button.SetBinding(ImageButton.PaddingProperty, "iPadding");
			button.SetBinding(ImageButton.CornerRadiusProperty, "iCornerRadius");
			button.SetBinding(ImageButton.BorderWidthProperty, "iBorderWidth");
			button.SetBinding(VisualElement.IsEnabledProperty, enabledPath);
			button.SetBinding(ImageButton.CommandProperty, commandPath);
			button.SetBinding(VisualElement.BackgroundColorProperty, backgroundPath);
			return button;
		}

		private Label CreateMenuLabel(int row, int column, string textPath, bool alignToTop)
		{
			Label label = new Label();
			Grid.SetRow(label, row);
			Grid.SetColumn(label, column);
			label.SetBinding(Label.TextProperty, textPath);
			label.TextColor = Color.Black;
			label.SetBinding(Label.FontSizeProperty, "iLabelFontSize");
			label.HorizontalTextAlignment = TextAlignment.Center;
			label.HorizontalOptions = LayoutOptions.Center;
			// When false, the default vertical options stay; only the website label uses this.
			if (alignToTop)
			{
				label.VerticalOptions = LayoutOptions.Start;
			}
			return label;
		}

		private object GetStaticResource(string key)
		{
			object value;
			// A key missing from the page falls through to the application dictionary.
			if (Resources != null && Resources.TryGetValue(key, out value))
			{
				return value;
			}
			return Application.Current.Resources[key];
		}
	}
}
