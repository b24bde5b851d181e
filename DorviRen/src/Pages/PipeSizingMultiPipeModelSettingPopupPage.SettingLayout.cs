/*
 * Builds a multi-pipe model settings form in code and binds every control to a view model taken
 * from the SimpleIoc container. The constructor loads the XAML part, sets that view model as
 * BindingContext, then replaces Content with the layout from CreateSettingLayout. Text entries
 * write back through two-way bindings to properties reached via SelectSettingModel. Unit pickers
 * built by AddUnitPicker write their selected index back to index properties on the view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using Plugin.Media;
using Plugin.Media.Abstractions;

using DorviRen.Models;
using DorviRen.Interfaces;
using DorviRen.ViewModels;
using GalaSoft.MvvmLight.Ioc;
using DorviRen.Utils;
using DorviRen.Controls;
using GalaSoft.MvvmLight.Messaging;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PipeSizingMultiPipeModelSettingPopupPage : BaseContentPage
    {

        //
        // 객체 선언부
        // -----------------------------------------------------------------------------------------------------------
        #region 객체 선언부

        #endregion


        //
        // 생성자
        // -----------------------------------------------------------------------------------------------------------
        #region 생성자 / Init

        public PipeSizingMultiPipeModelSettingPopupPage()
        {
            InitializeComponent();

            // SimpleIoc's GetInstance without a key returns the same cached instance on each call,
            // so this page edits the view model object that other callers of GetInstance also get.
            this.BindingContext = SimpleIoc.Default.GetInstance<PipeSizingPageViewModel>();

            // This discards the Content that InitializeComponent loaded. The new controls inherit
            // the page's BindingContext, so each relative path below resolves against the view
            // model set above.
            this.Content = CreateSettingLayout();
        }

        #endregion // 생성자 / Init


        //
        // paint 시
        // -----------------------------------------------------------------------------------------------------------
        #region paint 시

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        #endregion // paint 시


        //
        // 멤버변수 읽기 / 쓰기 메서드
        // -----------------------------------------------------------------------------------------------------------
        #region 멤버변수 읽기 / 쓰기 메서드

        #endregion // 멤버변수 읽기 / 쓰기 메서드


        //
        // 처리부
        // -----------------------------------------------------------------------------------------------------------
        #region 처리부

        private View CreateSettingLayout()
        {
            var mainStack = new StackLayout();

            // 모델 이름
            var nameEntry = new OBDELIAEntry();
            // The path goes through the view model's SelectSettingModel property, and TwoWay
            // writes typed text into that object's Name. If the view model raises a change
            // notification for SelectSettingModel, the entry follows the new object.
            nameEntry.SetBinding(Entry.TextProperty, "SelectSettingModel.Name", BindingMode.TwoWay);
            mainStack.Children.Add(nameEntry);

            var mainGrid = new Grid();
            mainGrid.SetBinding(Layout.PaddingProperty, "paddingMainGrid");
            // The grid wraps mainStack before the stack is filled, which is harmless because later
            // Add calls target the same StackLayout instance.
            mainGrid.Children.Add(mainStack);

            // 배관 이름 1
            var pipe1Label = new Label();
            pipe1Label.SetBinding(Label.PaddingProperty, "iSubTitleLabelPadding");
            mainStack.Children.Add(pipe1Label);

            // Unlike the labels, this entry goes into a class field rather than a local, so other
            // members of the partial class can reach it; pipe2, heat and pipe follow the same
            // pattern.
            pipe1 = new OBDELIAEntry();
            pipe1.SetBinding(Entry.TextProperty, "SelectSettingModel.PipeName_1", BindingMode.TwoWay);
            pipe1.SetBinding(Entry.FontSizeProperty, "iEntryFontSize");
            mainStack.Children.Add(pipe1);

            // 배관 이름 2
            var pipe2Label = new Label();
            pipe2Label.SetBinding(Label.PaddingProperty, "iSubTitleLabelPadding");
            mainStack.Children.Add(pipe2Label);

            pipe2 = new OBDELIAEntry();
            pipe2.SetBinding(Entry.TextProperty, "SelectSettingModel.PipeName_2", BindingMode.TwoWay);
            pipe2.SetBinding(Entry.FontSizeProperty, "iEntryFontSize");
            mainStack.Children.Add(pipe2);

            // 열량
            var heatLabel = new Label();
            heatLabel.SetBinding(Label.TextProperty, "sHEATINPUTsLabel");
            heatLabel.SetBinding(Label.PaddingProperty, "iSubTitleLabelPadding");
            mainStack.Children.Add(heatLabel);

            // Both pickers are appended before the heat entry, so in the stack order they sit
            // between the heat label and its value.
            AddUnitPicker(mainStack, "sGrossNetLabel", "sHeatInputTypeList", "iHeatInputTypeIndex");
            AddUnitPicker(mainStack, "sGasUnitLabel", "sGasUnitList", "iGasUnitIndex");

            heat = new OBDELIAEntry();
            heat.SetBinding(Entry.TextProperty, "SelectSettingModel.dHeatInputValueFrom", BindingMode.TwoWay);
            heat.SetBinding(Entry.FontSizeProperty, "iEntryFontSize");
            mainStack.Children.Add(heat);

            // 배관 길이
            var pipeLengthLabel = new Label();
            pipeLengthLabel.SetBinding(Label.TextProperty, "sPipeLengthsLabel");
            pipeLengthLabel.SetBinding(Label.PaddingProperty, "iSubTitleLabelPadding");
            mainStack.Children.Add(pipeLengthLabel);

            AddUnitPicker(mainStack, "sPipeUnitLabel", "sPipeLengthUnitList", "iPipeUnitIndex");

            pipe = new OBDELIAEntry();
            pipe.SetBinding(Entry.TextProperty, "SelectSettingModel.dPipeLengthValueFrom", BindingMode.TwoWay);
            pipe.SetBinding(Entry.FontSizeProperty, "iEntryFontSize");
            mainStack.Children.Add(pipe);

            // 피팅
            var fittingsStack = new StackLayout();
            // Binding BindingContext to "." assigns the inherited view model itself, so paths
            // inside the fittings stack resolve against the same object as the rest of the form.
            fittingsStack.SetBinding(BindableObject.BindingContextProperty, ".");
            mainStack.Children.Add(fittingsStack);

            var fittingsLabel = new Label();
            fittingsLabel.SetBinding(Label.TextProperty, "sFittings_BendsLabel");
            fittingsLabel.SetBinding(Label.PaddingProperty, "iSubTitleLabelPadding");
            fittingsStack.Children.Add(fittingsLabel);

            var teesInLabel = new Label();
            teesInLabel.SetBinding(Label.TextProperty, "sTees_inLabel");
            fittingsStack.Children.Add(teesInLabel);

            var teesInEntry = new OBDELIAEntry();
            teesInEntry.SetBinding(Entry.TextProperty, "SelectSettingModel.dTeesInValueFrom", BindingMode.TwoWay);
            teesInEntry.SetBinding(Entry.FontSizeProperty, "iEntryFontSize");
            fittingsStack.Children.Add(teesInEntry);

            var teesOutLabel = new Label();
            teesOutLabel.SetBinding(Label.TextProperty, "sTees_outLabel");
            fittingsStack.Children.Add(teesOutLabel);

            // The method returns the grid rather than mainStack, so the paddingMainGrid padding
            // surrounds the whole form.
            return mainGrid;
        }

        /// <summary>
        /// Appends a label and then a picker to parent. The label text and the picker title both
        /// bind to labelPath, listPath supplies the items, and indexPath holds the selection. For
        /// the gas call, it shows sGasUnitLabel, lists sGasUnitList and stores the picked position
        /// in iGasUnitIndex.
        /// </summary>
        private void AddUnitPicker(StackLayout parent, string labelPath, string listPath, string indexPath)
        {
            var unitLabel = new Label();
            unitLabel.SetBinding(Label.TextProperty, labelPath);
            parent.Children.Add(unitLabel);

            var unitPicker = new Picker();
            unitPicker.SetBinding(Picker.TitleProperty, labelPath);
            unitPicker.SetBinding(Picker.TitleColorProperty, "pickerTitleColor");
            unitPicker.SetBinding(Picker.FontSizeProperty, "iPickerLabelFontSize");
            unitPicker.SetBinding(Picker.ItemsSourceProperty, listPath);
            // TwoWay sends the chosen position back as an index into the bound list; Picker uses
            // -1 for no selection.
            unitPicker.SetBinding(Picker.SelectedIndexProperty, indexPath, BindingMode.TwoWay);
            parent.Children.Add(unitPicker);
        }

        #endregion // 처리부

    }
}
