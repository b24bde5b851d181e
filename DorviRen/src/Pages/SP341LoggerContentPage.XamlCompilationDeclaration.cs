namespace DorviRen.Pages {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class SP341LoggerContentPage : global::DorviRen.Pages.BaseContentPage {
    }
}
