/*
 * Builds a vertical block of numeric entries for fitting values and a horizontal row of two
 * command buttons, set up entirely through data bindings instead of XAML. Three static helpers
 * each create one kind of control and bind it to paths on the page's binding context. The section
 * method puts them together in a fixed top-to-bottom order.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PipeSizingMultiPipeModelSettingPopupPage : BaseContentPage
    {
        // Fitting entries of the selected pipe and the reset / apply buttons.
        // Bound against the page's PipeSizingPageViewModel.
        private View CreateFittingsAndActionsSection()
        {
            var layout = new StackLayout();

            // The tees entry is added without a caption label, unlike the three entries below it.
            layout.Children.Add(CreateValueEntry("SelectSettingModel.dTeesOutValueFrom"));

            layout.Children.Add(CreateCaptionLabel("sFittingElbowsLabel"));
            layout.Children.Add(CreateValueEntry("SelectSettingModel.d90FittingElbowsValueFrom"));

            layout.Children.Add(CreateCaptionLabel("s90PullBends_Label"));
            layout.Children.Add(CreateValueEntry("SelectSettingModel.d90PullBendsValueFrom"));

            layout.Children.Add(CreateCaptionLabel("s45PullBends_Label"));
            layout.Children.Add(CreateValueEntry("SelectSettingModel.d45PullBendsValueFrom"));

            // Horizontal orientation places the reset and apply buttons side by side beneath the
            // entries.
            var buttons = new StackLayout { Orientation = StackOrientation.Horizontal };
            buttons.Children.Add(CreateActionButton("SelectSettingModel.ResetCommand", "sReset_Button"));
            buttons.Children.Add(CreateActionButton("SelectSettingModel.ResultCommand", "sResultAndSet_Button"));
            layout.Children.Add(buttons);

            return layout;
        }

        private static Entry CreateValueEntry(string valuePath)
        {
            var entry = new Entry();
            // TwoWay sends typed text back to the nested SelectSettingModel property; the path is
            // resolved against the binding context at runtime, so a misspelled path is not caught
            // at compile time.
            entry.SetBinding(Entry.TextProperty, new Binding(valuePath, BindingMode.TwoWay));
            // Every entry binds to the same context-level font size, so one value sizes them all.
            entry.SetBinding(Entry.FontSizeProperty, new Binding("iEntryFontSize"));
            return entry;
        }

        private static Label CreateCaptionLabel(string textPath)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, new Binding(textPath));
            return label;
        }

        private static Button CreateActionButton(string commandPath, string textPath)
        {
            var button = new Button();
            // Both buttons share the same top-level styling values, while the command and text
            // paths differ per call.
            button.SetBinding(View.MarginProperty, new Binding("iMargin"));
            button.SetBinding(Button.PaddingProperty, new Binding("iPadding"));
            button.SetBinding(Button.CornerRadiusProperty, new Binding("iCornerRadius"));
            button.SetBinding(Button.BorderWidthProperty, new Binding("iBorderWidth"));
            button.SetBinding(Button.CommandProperty, new Binding(commandPath));
            button.SetBinding(Button.TextProperty, new Binding(textPath));
            return button;
        }
    }
}
