	/*
	 * Binds the page to the shared engineer-details view model and registers itself with it, so
	 * the view model can read, restore and measure the signature drawn on the engineerSignature
	 * pad.
	 */
	using SignaturePad.Forms;
	using System.Collections.Generic;
	using DorviRen.Interfaces;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	namespace DorviRen.Pages
	{
		[XamlCompilation(XamlCompilationOptions.Compile)]
		public partial class EngineerDetailsPage : BaseContentPage, IViewModelPage
		{
			public EngineerDetailsPage()
			{
				InitializeComponent();
				BindingContext = App.VMLocator.EngineerDetailsVM;
				// The view model holds a single page reference, so the most recently constructed
				// page replaces any earlier one.
				App.VMLocator.EngineerDetailsVM.viewModelPage = this;
			}

			public IEnumerable<Point> GetSignaturePoints()
			{
				return engineerSignature.Points;
			}

			public void SetSignaturePoints(IEnumerable<Point> dpSignature)
			{
				// Assigning Points replaces the whole drawn signature.
				engineerSignature.Points = dpSignature;
			}

			public Rectangle GetSignatureBoxRect()
			{
				return engineerSignature.Bounds;
			}

			public void SetReceivedBySignaturePoints(IEnumerable<Point> dpSignature)
			{

			}
			public void SetIssuedBySignaturePoints(IEnumerable<Point> dpSignature)
			{

			}
		}
	}
