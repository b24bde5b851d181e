/*
 * Builds the clamp-meter page's view tree in code, binding each element to view-model properties
 * by name: overlaid images, an absolute layout holding the LCD readings, mode buttons and rotating
 * switch image, and a data label.
 */
using FFImageLoading.Forms;
using DorviRen.Converters;
using DorviRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    public partial class ClampmeterDevicePage : BaseContentPage
    {
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("InverseBoolean", new InverseBooleanValueConverter());
            this.SetBinding(TitleProperty, "sDeviceClampMeterTabHeading");

            var rootGrid = new Grid
            {
                BackgroundColor = (Color)Application.Current.Resources["OBDELIABackGroundColor"],
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            rootGrid.Resources = new ResourceDictionary();
            rootGrid.Resources.Add(new Style(typeof(BoxView))
            {
                Setters =
                {
                    new Setter { Property = BackgroundColorProperty, Value = Color.White },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Start },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand }
                }
            });
            rootGrid.Resources.Add(new Style(typeof(Frame))
            {
                Setters =
                {
                    new Setter { Property = Frame.CornerRadiusProperty, Value = 15f },
                    new Setter { Property = BackgroundColorProperty, Value = Color.FromHex("#10101010") },
                    new Setter { Property = Xamarin.Forms.Layout.PaddingProperty, Value = new Thickness(10) }
                }
            });
            rootGrid.Resources.Add(new Style(typeof(Image))
            {
                Setters =
                {
                    new Setter { Property = Image.AspectProperty, Value = Aspect.AspectFit }
                }
            });
            rootGrid.Resources.Add(new Style(typeof(CachedImage))
            {
                Setters =
                {
                    new Setter { Property = CachedImage.DownsampleToViewSizeProperty, Value = true },
                    new Setter { Property = CachedImage.AspectProperty, Value = Aspect.AspectFit }
                }
            });

            AddCachedImage(rootGrid, "ImageSource_LCD");
            AddCachedImage(rootGrid, "ImageSource_Device");
            AddCachedImage(rootGrid, "ImageSource_ViewState");
            AddCachedImage(rootGrid, "ImageSource_Function");
            AddCachedImage(rootGrid, "ImageSource_State");
            AddCachedImage(rootGrid, "ImageSource_AT", "IsVisible_AT");
            AddCachedImage(rootGrid, "ImageSource_DengerVolt", "IsVisible_DengerVolt");
            AddCachedImage(rootGrid, "ImageSource_Minus_Main", "IsVisible_Minus_Main");
            AddCachedImage(rootGrid, "ImageSource_Minus_Sub", "IsVisible_Minus_Sub");
            AddCachedImage(rootGrid, "ImageSource_Unit_Main");
            AddCachedImage(rootGrid, "ImageSource_Unit_Main2");
            AddCachedImage(rootGrid, "ImageSource_Unit_Main3");
            AddCachedImage(rootGrid, "ImageSource_Unit_Main4");
            AddCachedImage(rootGrid, "ImageSource_Unit_Sub");
            AddCachedImage(rootGrid, "ImageSource_Unit_Sub2");
            AddCachedImage(rootGrid, "ImageSource_Blur");
            AddCachedImage(rootGrid, "ImageSource_RedBlur_Fun", "IsVisible_RedBlur_FUN");
            AddCachedImage(rootGrid, "ImageSource_RedBlur_Rec", "IsVisible_RedBlur_REC");
            AddCachedImage(rootGrid, "ImageSource_RedBlur_Rel", "IsVisible_RedBlur_REL");
            AddCachedImage(rootGrid, "ImageSource_RedBlur_Inrush", "IsVisible_RedBlur_INRUSH");
            AddCachedImage(rootGrid, "ImageSource_RedBlur_Hold", "IsVisible_RedBlur_HOLD");
            AddCachedImage(rootGrid, "ImageSource_RedBlur_Range", "IsVisible_RedBlur_RANGE");

            var absoluteLayout = new AbsoluteLayout();

            var displayGrid = new Grid
            {
                Margin = new Thickness(0),
                BackgroundColor = Color.FromHex("#339E9E9E")
            };
            displayGrid.SetBinding(AbsoluteLayout.LayoutBoundsProperty, "LayoutBounds_Display_LCD");
            displayGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.01, GridUnitType.Star) });
            displayGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.6, GridUnitType.Star) });
            displayGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.2, GridUnitType.Star) });
            displayGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2.15, GridUnitType.Star) });

            var subReadingGrid = new Grid();
            Grid.SetRow(subReadingGrid, 1);
            subReadingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            subReadingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            subReadingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) });

            var subReadingLabel = new Label
            {
                TextColor = Color.Black,
                FontAttributes = FontAttributes.None,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.End,
                FontFamily = "jo_seg_font"
            };
            Grid.SetColumn(subReadingLabel, 1);
            subReadingLabel.SetBinding(Label.TextProperty, "ClampMeter_Seg_Sub_Reading");
            subReadingLabel.SetBinding(Label.CharacterSpacingProperty, "Font_DevicePage_Sub_Spacing");
            subReadingLabel.SetBinding(Label.FontSizeProperty, "Font_DevicePage_Sub");
            subReadingGrid.Children.Add(subReadingLabel);
            displayGrid.Children.Add(subReadingGrid);

            var mainReadingLabel = new Label
            {
                FontFamily = "jo_seg_font",
                FontAttributes = FontAttributes.None,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.End,
                Margin = new Thickness(0, 5, 20, -10),
                TextColor = Color.Black
            };
            Grid.SetRow(mainReadingLabel, 3);
            mainReadingLabel.SetBinding(Label.TextProperty, "ClampMeter_Seg_Main_Reading");
            mainReadingLabel.SetBinding(Label.FontSizeProperty, "Font_DevicePage_Main");
            mainReadingLabel.SetBinding(Label.CharacterSpacingProperty, "Font_DevicePage_Main_Spacing");
            displayGrid.Children.Add(mainReadingLabel);
            absoluteLayout.Children.Add(displayGrid);

            var buttonGrid = new Grid
            {
                IsVisible = true,
                RowSpacing = 5,
                BackgroundColor = new Color(0, 0, 0, 0),
                ColumnSpacing = 0
            };
            buttonGrid.SetBinding(AbsoluteLayout.LayoutBoundsProperty, "LayoutBounds_Display_Button");
            buttonGrid.Resources.Add(new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = Button.PaddingProperty, Value = new Thickness(0) },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(1) },
                    new Setter { Property = BackgroundColorProperty, Value = new Color(0, 0, 0, 0) }
                }
            });
            buttonGrid.Resources.Add(new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Default, typeof(Label)) },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center },
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start }
                }
            });
            buttonGrid.RowDefinitions.Add(new RowDefinition());
            buttonGrid.RowDefinitions.Add(new RowDefinition());
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition());
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition());

            buttonGrid.Children.Add(CreateModeButton("rel", 0, 0, "Enable_REL"));
            buttonGrid.Children.Add(CreateModeButton("hold", 0, 1, "Enable_HOLD"));
            buttonGrid.Children.Add(CreateModeButton("range", 0, 2, "Enable_RANGE"));
            buttonGrid.Children.Add(CreateModeButton("rec", 1, 0, "Enable_REC"));
            buttonGrid.Children.Add(CreateModeButton("inrush", 1, 1, "Enable_INRUSH"));
            buttonGrid.Children.Add(CreateModeButton("function", 1, 2, "Enable_FUN"));
            absoluteLayout.Children.Add(buttonGrid);

            var rotaryGrid = new Grid
            {
                Margin = new Thickness(0),
                BackgroundColor = new Color(0, 0, 0, 0)
            };
            rotaryGrid.SetBinding(AbsoluteLayout.LayoutBoundsProperty, "LayoutBounds_RotarySwicth");

            var rotaryImage = new CachedImage
            {
                BackgroundColor = new Color(0, 0, 0, 0)
            };
            rotaryImage.SetBinding(CachedImage.SourceProperty, "ImageSource_Rotary_Switch");
            rotaryImage.SetBinding(RotationProperty, "Rotary_Rotation");
            rotaryGrid.Children.Add(rotaryImage);
            absoluteLayout.Children.Add(rotaryGrid);

            rootGrid.Children.Add(absoluteLayout);

            var dataLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                BackgroundColor = Color.AliceBlue,
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold
            };
            dataLabel.SetBinding(Label.TextProperty, "Data_");
            rootGrid.Children.Add(dataLabel);

            Content = rootGrid;
        }

        /// <summary>
        /// Images have no row or column set, so all overlap in the root grid's first cell and later
        /// ones draw on top. Visibility is bound only when a path is given.
        /// </summary>
        private static void AddCachedImage(Grid grid, string sourcePath, string visiblePath = null)
        {
            var image = new CachedImage();
            image.SetBinding(CachedImage.SourceProperty, sourcePath);
            if (visiblePath != null)
                image.SetBinding(IsVisibleProperty, visiblePath);
            grid.Children.Add(image);
        }

        /// <summary>
        /// All mode buttons share the Button_Pressed and Button_Released handlers, and each is
        /// shown only while its enable property is true.
        /// </summary>
        private Button CreateModeButton(string styleId, int row, int column, string enablePath)
        {
            var button = new Button { StyleId = styleId };
            Grid.SetRow(button, row);
            Grid.SetColumn(button, column);
            button.Pressed += Button_Pressed;
            button.Released += Button_Released;
            button.SetBinding(IsVisibleProperty, enablePath);
            return button;
        }
    }
}
