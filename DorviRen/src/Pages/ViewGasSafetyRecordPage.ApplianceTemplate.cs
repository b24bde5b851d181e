/*
 * Builds in code the DataTemplate that shows one appliance of a gas safety record as a two-column
 * Grid of labels split into sections by thin separator lines. CreateApplianceTemplate sets up 32
 * rows and places each cell through AddSeparator and AddLabel. Both of those get colours and
 * converters through FindResource, which looks in the page's resources before the application's.
 * Each label binds its text and font size by path to the item the template is applied to, and some
 * labels also bind their text colour.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewGasSafetyRecordPage : BaseContentPage
    {
        private DataTemplate CreateApplianceTemplate()
        {
            // The factory lambda runs once for each item the template is applied to, so every item
            // gets its own Grid and controls.
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                for (int row = 0; row < 32; row++)
                {
                    // No call places anything in row 21, and giving it zero height keeps it from
                    // taking space. The other 31 rows size to their content.
                    grid.RowDefinitions.Add(new RowDefinition { Height = row == 21 ? new GridLength(0) : GridLength.Auto });
                }
                // Two Star columns split the width evenly. Labels with a span of 2 stretch across
                // both, and labels with a span of 1 sit in either half.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                AddSeparator(grid, 0);
                AddLabel(grid, 1, 0, 2, "sApplianceDetailsTitle", "iSubTitleFontSize", true);
                AddSeparator(grid, 2);
                AddLabel(grid, 3, 0, 1, "sApplianceLocation", "iTextFontSize", false);
                AddLabel(grid, 4, 0, 1, "sApplianceType", "iTextFontSize", false);
                AddLabel(grid, 5, 0, 1, "sApplianceManufacturer", "iTextFontSize", false);
                AddLabel(grid, 6, 0, 1, "sApplianceModel", "iTextFontSize", false);
                AddLabel(grid, 3, 1, 1, "sApplianceOwnedByLandlord", "iTextFontSize", false);
                AddLabel(grid, 4, 1, 1, "sApplianceInspected", "iTextFontSize", false);
                AddLabel(grid, 5, 1, 1, "sApplianceFlueType", "iTextFontSize", false);
                AddSeparator(grid, 7);

                AddLabel(grid, 8, 0, 2, "sInspectionDetailsTitle", "iSubTitleFontSize", true);
                AddSeparator(grid, 9);
                AddLabel(grid, 10, 0, 2, "sOperatingPressureOrHeatInput", "iTextFontSize", false);
                // The colour path binds the label's text colour to a separate property, and the
                // converter key names the resource that turns that value into a colour. Labels
                // given no colour path are drawn black.
                AddLabel(grid, 11, 0, 2, "sSafetyDevicesOperatingCorrectlyTitle", "iTextFontSize", false, "enumSafetyDevicesOperatingCorrectly", "YESNONAToColor");
                AddLabel(grid, 12, 0, 2, "sSatisfactoryVentilationTitle", "iTextFontSize", false, "enumSatisfactoryVentilation", "YESNONAToColor");
                AddLabel(grid, 13, 0, 2, "sVisualConditionOfFlueTitle", "iTextFontSize", false, "enumVisualConditionOfFlue", "YESNONAToColor");
                AddLabel(grid, 14, 0, 2, "sTerminationSatisfactoryTitle", "iTextFontSize", false, "enumTerminationSatisfactory", "YESNONAToColor");
                AddLabel(grid, 15, 0, 2, "sFluePerformanceChecksTitle", "iTextFontSize", false, "enumFluePerformanceChecks", "PASSFAILNAToColor");
                AddLabel(grid, 16, 0, 2, "sWasApplianceServicedTitle", "iTextFontSize", false, "enumWasApplianceServiced", "YESNOToColor");
                AddLabel(grid, 17, 0, 2, "sIsApplianceSafeToUseTitle", "iSubTitleFontSize", true, "enumIsApplianceSafeToUse", "YESNOToColor");
                AddSeparator(grid, 18);

                AddLabel(grid, 19, 0, 2, "sCombustionAnalysisReadingTitle", "iSubTitleFontSize", true);
                AddSeparator(grid, 20);
                // The first and second reading blocks sit side by side, in columns 0 and 1 of rows
                // 22 to 25.
                AddLabel(grid, 22, 0, 1, "sReading1MinTitle", "iSubTitleFontSize", true);
                AddLabel(grid, 23, 0, 1, "sCOReading1", "iTextFontSize", false);
                AddLabel(grid, 24, 0, 1, "sCO2Reading1", "iTextFontSize", false);
                AddLabel(grid, 25, 0, 1, "sRatioReading1", "iTextFontSize", false);
                AddLabel(grid, 22, 1, 1, "sReading2MaxTitle", "iSubTitleFontSize", true);
                AddLabel(grid, 23, 1, 1, "sCOReading2", "iTextFontSize", false);
                AddLabel(grid, 24, 1, 1, "sCO2Reading2", "iTextFontSize", false);
                AddLabel(grid, 25, 1, 1, "sRatioReading2", "iTextFontSize", false);
                AddSeparator(grid, 26);

                AddLabel(grid, 27, 0, 2, "sActionsTitle", "iSubTitleFontSize", true);
                AddSeparator(grid, 28);
                AddLabel(grid, 29, 0, 1, "sDefectsIdentifiedTitle", "iSubTitleFontSize", true);
                // The named argument skips the colour parameters, so this text stays black and is
                // passed through the named converter resource.
                AddLabel(grid, 30, 0, 1, "sDefectsIdentified", "iTextFontSize", false, textConverterKey: "emptyStringToNoneString");
                AddLabel(grid, 29, 1, 1, "sRemedialActionTakenTitle", "iSubTitleFontSize", true);
                AddLabel(grid, 30, 1, 1, "sRemedialActionTaken", "iTextFontSize", false, textConverterKey: "emptyStringToNoneString");
                // This label uses its own converter resource, which differs from the one used by
                // the yes/no rows above.
                AddLabel(grid, 31, 0, 2, "sHasWarningAdviceNoticeBeenIssued", "iSubTitleFontSize", true, "enumHasWarningAdviceNoticeBeenIssued", "InverseYESNOToColor");

                return grid;
            });
        }

        private void AddSeparator(Grid grid, int row)
        {
            // The separator requests a height of 1 and aligns to the start of its row, so it does
            // not stretch to fill the row.
            var separator = new BoxView
            {
                BackgroundColor = (Color)FindResource("OBDELIASeperatorColor"),
                HeightRequest = 1d,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(separator, row);
            Grid.SetColumn(separator, 0);
            Grid.SetColumnSpan(separator, 2);
            grid.Children.Add(separator);
        }

        private void AddLabel(Grid grid, int row, int column, int columnSpan, string textPath, string fontSizePath, bool bold,
            string colorPath = null, string colorConverterKey = null, string textConverterKey = null)
        {
            var label = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, column);
            // A label's column span is already 1 when none is set, so only wider spans need
            // setting.
            if (columnSpan > 1)
            {
                Grid.SetColumnSpan(label, columnSpan);
            }

            if (textConverterKey != null)
            {
                // The resource found is cast to IValueConverter, and the cast throws if the key
                // names some other kind of object.
                label.SetBinding(Label.TextProperty, new Binding(textPath, converter: (IValueConverter)FindResource(textConverterKey)));
            }
            else
            {
                label.SetBinding(Label.TextProperty, new Binding(textPath));
            }

            // Each call that passes a colour path also passes a converter key, and this branch
            // depends on that pairing.
            if (colorPath != null)
            {
                label.SetBinding(Label.TextColorProperty, new Binding(colorPath, converter: (IValueConverter)FindResource(colorConverterKey)));
            }
            else
            {
                label.TextColor = Color.Black;
            }

            // The font size is bound by path on the item, so fontSizePath names a property of the
            // bound item and not a resource key.
            label.SetBinding(Label.FontSizeProperty, new Binding(fontSizePath));
            if (bold)
            {
                label.FontAttributes = FontAttributes.Bold;
            }

            grid.Children.Add(label);
        }

        private object FindResource(string key)
        {
            // Page-level resources win over application-level ones with the same key. The
            // application indexer is only reached on a miss here, and it throws if that key is
            // also absent.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
