/*
 * Builds the tabbed page, binds it to the shared reading view model, and hands the page to that
 * view model so it can set up the tabs.
 */
namespace DorviRen.Pages
{
  using Xamarin.Forms;
  using Xamarin.Forms.Xaml;
  //------------------------------------------------------------------------------
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class SP1000ParentTabbedPage : BaseTabbedPage
  {
    //------------------------------------------------------------------------------
    public SP1000ParentTabbedPage ()
    {
      InitializeComponent();

      this.BindingContext = App.VMLocator.SP1000ReadingVM;

      // Store the page reference before the initialise call, so the view model already holds this
      // page when that call runs.
      App.VMLocator.SP1000ReadingVM.tabbedPages = this;
      App.VMLocator.SP1000ReadingVM.InitialiseTabbedPages();
    } // C'tor SP1000ParentTabbedPage
    //------------------------------------------------------------------------------
  }
}
