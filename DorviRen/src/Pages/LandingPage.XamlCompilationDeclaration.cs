using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;
using DorviRen.Core.Enums;
using DorviRen.Core.Models;
using DorviRen.Core.Utility;
using DorviRen.Views;
using Xamarin.Essentials;
using DorviRen.Core.Messages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorviRen.Services.Converters;
using Plugin.BLE.Abstractions.Contracts;
using DorviRen.Core.ViewModels;
using Newtonsoft.Json;
using DorviRen.Core;
using Plugin.Media.Abstractions;
using Plugin.Media;
using DorviRen.Services.Connectivity;
using DorviRen.Services.DbContext;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LandingPage : BaseContentPage
    {
    }
}
