/*
 * Builds, in code, the whole view of a popup settings page: a dimmed page background and a main
 * grid. The grid's first row scrolls a stack of four framed sections (pipe name, heat input, pipe
 * length, fittings and bends), and its auto-sized second row holds two buttons. Almost every text,
 * size, margin, color, value and command is bound by path against the page's BindingContext, and
 * the edited values live under "SelectSettingModel". Local helper functions give the labels,
 * entries, pickers and buttons their shared bindings. Styles added without keys to the content
 * stack's resources apply implicitly to the labels, box views and frames inside it.
 */
using Plugin.InputKit.Shared;
using DorviRen.Controls;
using DorviRen.Converters;
using DorviRen.Resources.CustomRenderers;
using Xamarin.Forms;

namespace DorviRen.Pages;

public partial class PipeSizingMultiPipeModelSettingPopupPage : BaseContentPage
{    
    // MARK: Named Controls

    // The entries the code-behind focuses; built in InitializeComponent.
    private OBDELIAEntry pipe1;
    private OBDELIAEntry pipe2;
    private OBDELIAEntry heat;
    private OBDELIAEntry pipe;

    // MARK: Private Methods

    private void InitializeComponent () {

        // Bold heading for the heat, pipe length and fittings sections. Its margin comes from the
        // shared "iSubTitleLabelPadding" binding, so every section heading moves together. The
        // pipe name heading is built by hand further down because its text is literal, not bound.
        Label CreateSubTitle (string textPath) {
            var label = new Label { FontAttributes = FontAttributes.Bold };
            label.SetBinding (Label.TextProperty, new Binding (textPath));
            label.SetBinding (View.MarginProperty, new Binding ("iSubTitleLabelPadding"));
            return label;
        }

        // Places the label in column 0 of the given row. It pairs with CreatePicker, which takes
        // column 1 of the same row and is passed the same text path, so the picker's title matches
        // the label beside it.
        Label CreateGridLabel (string textPath, int row) {
            var label = new Label ();
            label.SetBinding (Label.TextProperty, new Binding (textPath));
            Grid.SetColumn (label, 0);
            Grid.SetRow (label, row);
            return label;
        }

        // Returns an entry with no grid position, so callers set the row themselves. Entries are
        // marked not required, and their validation text is placed before the field. Keyboard and
        // return key are passed through so each field can chain to the next one.
        OBDELIAEntry CreateEntry (string textPath, Keyboard keyboard, ReturnType returnType) {
            var entry = new OBDELIAEntry ();
            entry.SetBinding (OBDELIAEntry.TextProperty, new Binding (textPath));
            entry.SetBinding (OBDELIAEntry.TextFontSizeProperty, new Binding ("iEntryFontSize"));
            entry.SetValue (OBDELIAEntry.IsRequiredProperty, false);
            entry.SetValue (OBDELIAEntry.ValidationPositionProperty, LabelPosition.Before);
            entry.SetValue (OBDELIAEntry.KeyboardProperty, keyboard);
            entry.SetValue (OBDELIAEntry.ReturnTypeProperty, returnType);
            return entry;
        }

        // Fitting counts always get the numeric keyboard and stay in the default column 0. Unlike
        // the plain entries, they carry a bound title.
        OBDELIAEntry CreateFittingEntry (string titlePath, string textPath, int row, ReturnType returnType) {
            var entry = CreateEntry (textPath, Keyboard.Numeric, returnType);
            Grid.SetRow (entry, row);
            entry.SetBinding (OBDELIAEntry.TitleProperty, new Binding (titlePath));
            return entry;
        }

        // Pickers are disabled and drawn at 0.7 opacity, so they show the current unit or type but
        // the user cannot change them here. SelectedIndex is still bound two-way.
        // ItemDisplayBinding "." shows each item of the source list as itself. The style key must
        // exist in the application resources before this runs.
        CustomPicker CreatePicker (string titlePath, string itemsPath, string selectedIndexPath, int row) {
            var picker = new CustomPicker ();
            Grid.SetRow (picker, row);
            Grid.SetColumn (picker, 1);
            picker.SetBinding (Picker.TitleProperty, new Binding (titlePath));
            picker.SetBinding (Picker.TitleColorProperty, new Binding ("pickerTitleColor"));
            picker.SetBinding (Picker.FontSizeProperty, new Binding ("iPickerLabelFontSize"));
            picker.SetBinding (Picker.ItemsSourceProperty, new Binding (itemsPath));
            picker.ItemDisplayBinding = new Binding (".");
            picker.SetBinding (Picker.SelectedIndexProperty, new Binding (selectedIndexPath, BindingMode.TwoWay));
            picker.SetValue (CustomPicker.ImageProperty, "");
            picker.Style = (Style)Application.Current.Resources ["OBDELIACustomPickerStyle"];
            picker.IsEnabled = false;
            picker.Opacity = 0.7;
            return picker;
        }

        // Buttons always go in row 1 of the main grid, the auto-sized row under the scroll view;
        // only the column varies. Command and caption are both bound by path, so the action comes
        // from the bound model.
        OBDELIAButton CreateButton (string commandPath, string textPath, int column) {
            var button = new OBDELIAButton ();
            Grid.SetRow (button, 1);
            Grid.SetColumn (button, column);
            button.Style = (Style)Application.Current.Resources ["OBDELIAButtonStyle"];
            button.SetBinding (View.MarginProperty, new Binding ("iMargin"));
            button.SetBinding (Button.PaddingProperty, new Binding ("iPadding"));
            button.SetBinding (Button.BorderRadiusProperty, new Binding ("iCornerRadius"));
            button.SetBinding (Button.BorderWidthProperty, new Binding ("iBorderWidth"));
            button.SetBinding (Button.CommandProperty, new Binding (commandPath));
            button.SetBinding (Button.TextProperty, new Binding (textPath));
            return button;
        }

        // Page

        BackgroundColor = new Color (0, 0, 0, 0.2);
        // The title reads the selected model's Name through a format string. For example, a Name
        // of "Main" gives the title "Main Setting".
        SetBinding (TitleProperty, new Binding ("SelectSettingModel.Name", stringFormat: "{0} Setting"));

        // Styles

        var labelStyle = new Style (typeof (Label)) {
            Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new Binding ("iLabelColor") },
                new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start },
                new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center },
                new Setter { Property = Label.FontSizeProperty, Value = new Binding ("iLabelFontSize") }
            }
        };

        // Makes every plain BoxView in the content a line one unit high. Its color is looked up as
        // a dynamic resource, so it follows changes to "OBDELIAGreenColor". This is what draws the
        // separator under each section heading.
        var boxViewStyle = new Style (typeof (BoxView)) {
            Setters = {
                new Setter { Property = VisualElement.BackgroundColorProperty, Value = new Xamarin.Forms.Internals.DynamicResource ("OBDELIAGreenColor") },
                new Setter { Property = VisualElement.HeightRequestProperty, Value = 1d }
            }
        };

        // Every section Frame gets a shadow, plus padding, corner radius, background and margin.
        // Those four are bindings resolved against each frame's own binding context.
        var frameStyle = new Style (typeof (Frame)) {
            Setters = {
                new Setter { Property = Xamarin.Forms.Layout.PaddingProperty, Value = new Binding ("iFramePadding") },
                new Setter { Property = Frame.CornerRadiusProperty, Value = new Binding ("iFrameCornerRadius") },
                new Setter { Property = Frame.HasShadowProperty, Value = true },
                new Setter { Property = VisualElement.BackgroundColorProperty, Value = new Binding ("iFrameBackGround") },
                new Setter { Property = View.MarginProperty, Value = new Binding ("iFrameMargin") }
            }
        };

        // Main grid

        var mainGrid = new Grid {
            Resources = new ResourceDictionary {
                { "energyUnitsToInt", new EnergyUnitsToIntConverter () },
                { "stringToDouble", new StringToDoubleConverter () },
                { "stringToDouble7DP", new StringToDouble7DPConverter () }
            }
        };
        // Padding of the whole popup comes from the binding context as well.
        mainGrid.SetBinding (Xamarin.Forms.Layout.PaddingProperty, new Binding ("paddingMainGrid"));
        // A star row takes all height left over after the buttons, so the form scrolls instead of
        // pushing the buttons off screen.
        mainGrid.RowDefinitions.Add (new RowDefinition ());
        // No column definitions are added. The buttons' columns 0 and 1 and the scroll view's span
        // of 2 rely on the grid's implicit columns.
        mainGrid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });

        var contentStack = new StackLayout {
            BackgroundColor = new Color (0, 0, 0, 0),
            Resources = new ResourceDictionary { labelStyle, boxViewStyle, frameStyle }
        };
        // Headless means the stack gets no native view of its own and only positions its children.
        // Its fully transparent background fits that.
        CompressedLayout.SetIsHeadless (contentStack, true);

        // Pipe name

        var pipeNameTitle = new Label {
            Text = "Pipe Name",
            FontAttributes = FontAttributes.Bold
        };
        // Uses the same margin binding as CreateSubTitle, so this literal heading lines up with
        // the bound ones.
        pipeNameTitle.SetBinding (View.MarginProperty, new Binding ("iSubTitleLabelPadding"));

        pipe1 = CreateEntry ("SelectSettingModel.PipeName_1", Keyboard.Text, ReturnType.Next);
        // Each pipe name is one character long; the two are shown as first, "TO", second.
        pipe1.SetValue (OBDELIAEntry.MaxLengthProperty, 1);

        var toLabel = new Label {
            Text = "TO",
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.Center,
            FontAttributes = FontAttributes.Bold
        };
        toLabel.SetBinding (View.MarginProperty, new Binding ("iSubTitleLabelPadding"));

        pipe2 = CreateEntry ("SelectSettingModel.PipeName_2", Keyboard.Text, ReturnType.Next);
        pipe2.SetValue (OBDELIAEntry.MaxLengthProperty, 1);

        // Order matters: heading, separator line (styled by the implicit BoxView style), then the
        // two name entries stacked vertically around the "TO" label.
        var pipeNameStack = new StackLayout ();
        pipeNameStack.Children.Add (pipeNameTitle);
        pipeNameStack.Children.Add (new BoxView ());
        pipeNameStack.Children.Add (pipe1);
        pipeNameStack.Children.Add (toLabel);
        pipeNameStack.Children.Add (pipe2);
        contentStack.Children.Add (new Frame { Content = pipeNameStack });

        // Heat input

        var heatGrid = new Grid { Margin = new Thickness (10, 5, 5, 5) };
        // Row 0 holds the heat value entry across both columns. Rows 1 and 2 each pair a label
        // with a disabled picker.
        heatGrid.RowDefinitions.Add (new RowDefinition ());
        heatGrid.RowDefinitions.Add (new RowDefinition ());
        heatGrid.RowDefinitions.Add (new RowDefinition ());
        heatGrid.Children.Add (CreateGridLabel ("sGrossNetLabel", 1));
        heatGrid.Children.Add (CreatePicker ("sGrossNetLabel", "sHeatInputTypeList", "iHeatInputTypeIndex", 1));
        heatGrid.Children.Add (CreateGridLabel ("sGasUnitLabel", 2));
        heatGrid.Children.Add (CreatePicker ("sGasUnitLabel", "sGasUnitList", "iGasUnitIndex", 2));

        // The entry is placed directly, not through CreateFittingEntry, so it has no title
        // binding, and ColumnSpan 2 lets it span under both label and picker.
        heat = CreateEntry ("SelectSettingModel.dHeatInputValueFrom", Keyboard.Numeric, ReturnType.Next);
        Grid.SetRow (heat, 0);
        Grid.SetColumnSpan (heat, 2);
        heatGrid.Children.Add (heat);

        var heatStack = new StackLayout ();
        heatStack.Children.Add (CreateSubTitle ("sHEATINPUTsLabel"));
        heatStack.Children.Add (new BoxView ());
        heatStack.Children.Add (heatGrid);
        contentStack.Children.Add (new Frame { Content = heatStack });

        // Pipe length

        var pipeGrid = new Grid { Margin = new Thickness (10, 0, 5, 0) };
        // Same layout as the heat section with one picker row: value entry in row 0, unit label
        // and picker in row 1.
        pipeGrid.RowDefinitions.Add (new RowDefinition ());
        pipeGrid.RowDefinitions.Add (new RowDefinition ());
        pipeGrid.Children.Add (CreateGridLabel ("sPipeUnitLabel", 1));
        pipeGrid.Children.Add (CreatePicker ("sPipeUnitLabel", "sPipeLengthUnitList", "iPipeUnitIndex", 1));

        pipe = CreateEntry ("SelectSettingModel.dPipeLengthValueFrom", Keyboard.Numeric, ReturnType.Next);
        Grid.SetRow (pipe, 0);
        Grid.SetColumnSpan (pipe, 2);
        // ValidationMessage is bound with path ".", so it receives the binding context object
        // itself rather than one of its properties.
        pipe.SetBinding (OBDELIAEntry.ValidationMessageProperty, new Binding ("."));
        pipeGrid.Children.Add (pipe);

        var pipeStack = new StackLayout ();
        pipeStack.Children.Add (CreateSubTitle ("sPipeLengthsLabel"));
        pipeStack.Children.Add (new BoxView ());
        pipeStack.Children.Add (pipeGrid);
        contentStack.Children.Add (new Frame { Content = pipeStack });

        // Fittings and bends

        var fittingsGrid = new Grid { Margin = new Thickness (10, 5, 5, 5) };
        // Five rows, one per fitting count. The entries stay in column 0 and carry their own
        // titles, so no labels are added.
        fittingsGrid.RowDefinitions.Add (new RowDefinition ());
        fittingsGrid.RowDefinitions.Add (new RowDefinition ());
        fittingsGrid.RowDefinitions.Add (new RowDefinition ());
        fittingsGrid.RowDefinitions.Add (new RowDefinition ());
        fittingsGrid.RowDefinitions.Add (new RowDefinition ());

        var teesIn = CreateFittingEntry ("sTees_inLabel", "SelectSettingModel.dTeesInValueFrom", 0, ReturnType.Next);
        // IconImage is given as a plain string, an image resource name shown with the entry.
        teesIn.SetValue (OBDELIAEntry.IconImageProperty, "tee_in");
        fittingsGrid.Children.Add (teesIn);

        var teesOut = CreateFittingEntry ("sTees_outLabel", "SelectSettingModel.dTeesOutValueFrom", 1, ReturnType.Next);
        teesOut.SetValue (OBDELIAEntry.IconImageProperty, "tee_out");
        fittingsGrid.Children.Add (teesOut);

        fittingsGrid.Children.Add (CreateFittingEntry ("sFittingElbowsLabel", "SelectSettingModel.d90FittingElbowsValueFrom", 2, ReturnType.Next));
        fittingsGrid.Children.Add (CreateFittingEntry ("s90PullBends_Label", "SelectSettingModel.d90PullBendsValueFrom", 3, ReturnType.Next));
        // The last field uses Done where every earlier entry uses Next, because it ends the input
        // order of the form.
        fittingsGrid.Children.Add (CreateFittingEntry ("s45PullBends_Label", "SelectSettingModel.d45PullBendsValueFrom", 4, ReturnType.Done));

        var fittingsStack = new StackLayout ();
        fittingsStack.Children.Add (CreateSubTitle ("sFittings_BendsLabel"));
        fittingsStack.Children.Add (new BoxView ());
        fittingsStack.Children.Add (fittingsGrid);
        contentStack.Children.Add (new Frame { Content = fittingsStack });

        // Scroll view

        var scrollView = new ScrollView {
            BackgroundColor = new Color (0, 0, 0, 0),
            Padding = new Thickness (0, 0, 10, 0),
            Margin = new Thickness (0, 0, -5, 0),
            Content = contentStack
        };
        // The scroll view spans both implicit columns of row 0, so the form is as wide as the two
        // buttons together.
        Grid.SetColumnSpan (scrollView, 2);
        Grid.SetRow (scrollView, 0);
        mainGrid.Children.Add (scrollView);

        // Buttons

        mainGrid.Children.Add (CreateButton ("SelectSettingModel.ResetCommand", "sReset_Button", 0));
        // The Reset button sits in column 0 and the result button in column 1; both commands
        // belong to the selected settings model.
        mainGrid.Children.Add (CreateButton ("SelectSettingModel.ResultCommand", "sResultAndSet_Button", 1));

        // Content is assigned only after the whole tree and its bindings are built, so the page
        // receives it complete.
        Content = mainGrid;
    }
}
