using System;
using System.Linq;
using System.Reflection;
using DorviRen.ViewModels;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using PhoneHost;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace DorviRen.Tests
{
    /// <summary>
    /// TestPhone.CreateApp, with what DorviRen keeps in statics made fresh as well, as on a phone where the app
    /// starts anew: the database opened in the new data folder, the view models of ViewModelLocator created anew
    /// (the messages they listened for dropped) and no popup left open.
    /// </summary>
    internal static class FreshApp
    {
        public static App Create()
        {
            TestPhone.Start();
            while (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                PopupNavigation.Instance.PopAsync(false);
            }
            Messenger.Reset();
            MethodInfo methodUnregister = typeof(SimpleIoc).GetMethods().Single(m => m.Name == "Unregister" && m.GetGenericArguments().Length == 1 && m.GetParameters().Length == 0);
            MethodInfo methodRegister = typeof(SimpleIoc).GetMethods().Single(m => m.Name == "Register" && m.GetGenericArguments().Length == 1 && m.GetParameters().Length == 0);
            foreach (Type typeViewModel in typeof(ViewModelLocator).GetProperties().Select(p => p.PropertyType).Distinct())
            {
                methodUnregister.MakeGenericMethod(typeViewModel).Invoke(SimpleIoc.Default, null);
                methodRegister.MakeGenericMethod(typeViewModel).Invoke(SimpleIoc.Default, null);
            }
            App.Database.ReconnectDatabase();
            return (App)Phone.CreateApp();
        }
    }
}
