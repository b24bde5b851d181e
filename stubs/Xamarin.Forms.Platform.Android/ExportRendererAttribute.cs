// Stand-in for Xamarin.Forms.ExportRendererAttribute of the Android platform assembly of Xamarin.Forms.
using System;

namespace Xamarin.Forms
{
    /// <summary>
    /// [assembly: ExportRenderer(typeof(Element), typeof(Renderer))]: the renderer Registrar.RegisterAll finds for
    /// that element type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        #region Constructors
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
        #endregion
    }
}
