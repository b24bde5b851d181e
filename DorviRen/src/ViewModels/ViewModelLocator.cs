/*
 * Registers the app's view models in the MvvmLight SimpleIoc container and exposes each one as a
 * read-only property. The static constructor runs once, before any property of this class is first
 * read. It points the CommonServiceLocator facade at SimpleIoc.Default and registers fifty-five
 * view model types there. Each property getter then asks ServiceLocator.Current, and so that same
 * default container, for its type. SimpleIoc hands back one cached instance per unkeyed type, so
 * every read of a property, from any instance of this locator, yields the same view model object,
 * and its state carries over between callers that share it.
 */
using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;

namespace DorviRen.ViewModels
{
    /// <summary>
    /// Holds no fields of its own; all shared state lives in SimpleIoc.Default, so creating several
    /// locator instances does not create several sets of view models.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// A static constructor is used so that the runtime guarantees this body runs exactly once
        /// and finishes before any getter below is called; if a registration here throws, the type
        /// fails to initialize and every later use of the locator fails as well.
        /// </summary>
        static ViewModelLocator()
        {
            // Must happen before any getter runs, since ServiceLocator.Current cannot be used
            // until a provider is set; the lambda returns the process-wide default container, the
            // same one the registrations below fill, so resolution and registration meet in one
            // place.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // Registration and resolution both use this default container; registering into a
            // separately created container would leave the getters unable to find these types.
            var instance = SimpleIoc.Default;

            // Register<T>() with no arguments maps the concrete type to itself without building
            // it; SimpleIoc creates the instance on the first request and resolves any constructor
            // parameters from this same container, so a view model that needs another registered
            // type can appear anywhere in this list.
            instance.Register<LandingPageViewModel>();
            instance.Register<RegionSelectionViewModel>();
            instance.Register<SettingsViewModel>();
            instance.Register<AboutPageViewModel>();
            instance.Register<CompanyDetailsViewModel>();
            instance.Register<CompanyPromptViewModel>();
            instance.Register<EngineerDetailsViewModel>();
            instance.Register<EngineerPromptViewModel>();
            instance.Register<JobManagementViewModel>();
            instance.Register<CreateEditJobViewModel>();
            instance.Register<SelectJobViewModel>();
            instance.Register<OpenJobsViewModel>();
            instance.Register<OpenJobsToSaveReportToViewModel>();
            instance.Register<ViewOpenJobViewModel>();
            instance.Register<ViewOpenJobReportsViewModel>();
            instance.Register<SelectReportViewModel>();
            instance.Register<ClosedJobsViewModel>();
            instance.Register<ViewClosedJobViewModel>();
            instance.Register<ViewClosedJobReportsViewModel>();
            instance.Register<SignOffJobReportsViewModel>();
            instance.Register<SignOffJobSignatureViewModel>();
            instance.Register<GasSafetyRecordViewModel>();
            instance.Register<ApplianceInspectionViewModel>();
            instance.Register<ViewGasSafetyRecordViewModel>();
            // The generic and model-specific scan page view models are separate registrations, so
            // each property below resolves to its own object and reading one never returns
            // another's instance.
            instance.Register<ScanPageViewModel>();
            instance.Register<SelectableScanPageViewModel>();
            instance.Register<SP341ScanPageViewModel>();
            instance.Register<SP323ScanPageViewModel>();
            instance.Register<ManometerScanPageViewModel>();
            instance.Register<VacuumgaugeReadingViewModel>();
            instance.Register<DC710DC711ReadingViewModel>();
            instance.Register<ManometerReadingViewModel>();
            instance.Register<SP1000ReadingViewModel>();
            instance.Register<SP341ReadingViewModel>();
            instance.Register<SP323ReadingViewModel>();
            instance.Register<SP565ReadingViewModel>();
            instance.Register<SP555ReadingViewModel>();
            instance.Register<SP700ReadingViewModel>();
            instance.Register<SP9080ReadingViewModel>();
            instance.Register<SP670ReadingViewModel>();
            instance.Register<SP597ReadingViewModel>();
            instance.Register<ClampMeterViewModel>();
            instance.Register<SP341FieldCalibrationViewModel>();
            instance.Register<RefrigerationCoolAndHeatPageViewModel>();
            instance.Register<AmbientAirPageViewModel>();
            instance.Register<MultiRoomPageViewModel>();
            instance.Register<ViewReportViewModel>();
            instance.Register<PrinterScanPageViewModel>();
            instance.Register<EnergyPageViewModel>();
            instance.Register<GasRatePageViewModel>();
            instance.Register<PipeSizingPageViewModel>();
            instance.Register<ViewReportSubReadingsViewModel>();
            instance.Register<AlertPageViewModel>();
            instance.Register<PopupListPageViewModel>();
            // Adding a view model needs both a registration in this list and a matching getter
            // below; a getter whose type is absent from this list cannot be resolved.
            instance.Register<BackupRestoreViewModel>();
        }

        /// <summary>
        /// Each getter resolves lazily: the first read builds the view model, and later reads
        /// return the same cached object rather than a fresh one.
        /// </summary>
        public LandingPageViewModel LandingPageVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<LandingPageViewModel>();
            }
        }

        public RegionSelectionViewModel RegionSelectionVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<RegionSelectionViewModel>();
            }
        }

        public SettingsViewModel SettingsVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SettingsViewModel>();
            }
        }

        public AboutPageViewModel AboutPageVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<AboutPageViewModel>();
            }
        }

        public CompanyDetailsViewModel CompanyDetailsVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<CompanyDetailsViewModel>();
            }
        }

        public CompanyPromptViewModel CompanyPromptVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<CompanyPromptViewModel>();
            }
        }

        public EngineerDetailsViewModel EngineerDetailsVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<EngineerDetailsViewModel>();
            }
        }

        public EngineerPromptViewModel EngineerPromptVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<EngineerPromptViewModel>();
            }
        }

        /// <summary>
        /// The property name does not mirror the type name here; callers reach
        /// JobManagementViewModel through JobManagementPageVM, so renaming either side must keep
        /// callers of the property name working.
        /// </summary>
        public JobManagementViewModel JobManagementPageVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<JobManagementViewModel>();
            }
        }

        public CreateEditJobViewModel CreateEditJobVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<CreateEditJobViewModel>();
            }
        }

        public SelectJobViewModel SelectJobVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SelectJobViewModel>();
            }
        }

        public OpenJobsViewModel OpenJobsVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<OpenJobsViewModel>();
            }
        }

        public OpenJobsToSaveReportToViewModel OpenJobsToSaveReportToVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<OpenJobsToSaveReportToViewModel>();
            }
        }

        /// <summary>
        /// ViewOpenJobViewModel and ViewClosedJobViewModel are distinct registrations, so each
        /// keeps its own single instance and state set on one is not visible through the other.
        /// </summary>
        public ViewOpenJobViewModel ViewOpenJobVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ViewOpenJobViewModel>();
            }
        }

        public ViewOpenJobReportsViewModel ViewOpenJobReportsVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ViewOpenJobReportsViewModel>();
            }
        }

        public SelectReportViewModel SelectReportVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SelectReportViewModel>();
            }
        }

        public ClosedJobsViewModel ClosedJobsVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ClosedJobsViewModel>();
            }
        }

        public ViewClosedJobViewModel ViewClosedJobVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ViewClosedJobViewModel>();
            }
        }

        public ViewClosedJobReportsViewModel ViewClosedJobReportsVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ViewClosedJobReportsViewModel>();
            }
        }

        public SignOffJobReportsViewModel SignOffJobReportsVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SignOffJobReportsViewModel>();
            }
        }

        public SignOffJobSignatureViewModel SignOffJobSignatureVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SignOffJobSignatureViewModel>();
            }
        }

        public GasSafetyRecordViewModel GasSafetyRecordVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<GasSafetyRecordViewModel>();
            }
        }

        public ApplianceInspectionViewModel ApplianceInspectionVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ApplianceInspectionViewModel>();
            }
        }

        public ViewGasSafetyRecordViewModel ViewGasSafetyRecordVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ViewGasSafetyRecordViewModel>();
            }
        }

        /// <summary>
        /// ScanPageVM and SelectableScanPageVM come from two separate registrations, so they yield
        /// two separate objects even though both are scan pages.
        /// </summary>
        public ScanPageViewModel ScanPageVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ScanPageViewModel>();
            }
        }

        public SelectableScanPageViewModel SelectableScanPageVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SelectableScanPageViewModel>();
            }
        }

        public SP341ScanPageViewModel SP341ScanPageVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SP341ScanPageViewModel>();
            }
        }

        public SP323ScanPageViewModel SP323ScanPageVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SP323ScanPageViewModel>();
            }
        }

        public ManometerScanPageViewModel ManometerScanPageVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ManometerScanPageViewModel>();
            }
        }

        /// <summary>
        /// The reading view models from here on are each resolved by their exact concrete type; two
        /// properties only share an object if they name the same type.
        /// </summary>
        public VacuumgaugeReadingViewModel VacuumgaugeReadingVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<VacuumgaugeReadingViewModel>();
            }
        }

        public DC710DC711ReadingViewModel DC710DC711ReadingVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<DC710DC711ReadingViewModel>();
            }
        }

        public ManometerReadingViewModel ManometerReadingVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ManometerReadingViewModel>();
            }
        }

        public SP1000ReadingViewModel SP1000ReadingVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SP1000ReadingViewModel>();
            }
        }

        public SP341ReadingViewModel SP341ReadingVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SP341ReadingViewModel>();
            }
        }

        public SP323ReadingViewModel SP323ReadingVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SP323ReadingViewModel>();
            }
        }

        public SP565ReadingViewModel SP565ReadingVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SP565ReadingViewModel>();
            }
        }

        public SP555ReadingViewModel SP555ReadingVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SP555ReadingViewModel>();
            }
        }

        public SP700ReadingViewModel SP700ReadingVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SP700ReadingViewModel>();
            }
        }

        public SP9080ReadingViewModel SP9080ReadingVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SP9080ReadingViewModel>();
            }
        }

        public SP670ReadingViewModel SP670ReadingVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SP670ReadingViewModel>();
            }
        }

        public SP597ReadingViewModel SP597ReadingVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SP597ReadingViewModel>();
            }
        }

        /// <summary>
        /// The getters do not follow registration order (SP341FieldCalibrationViewModel is
        /// registered after ClampMeterViewModel but read before it here); order on either side does
        /// not matter because lookup is by type.
        /// </summary>
        public SP341FieldCalibrationViewModel SP341FieldCalibrationVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SP341FieldCalibrationViewModel>();
            }
        }

        /// <summary>
        /// Another property whose name differs from its type: ClampMeterViewModel is reached as
        /// ClampMeterReadingVM, so searches by type name will not find this property.
        /// </summary>
        public ClampMeterViewModel ClampMeterReadingVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ClampMeterViewModel>();
            }
        }

        public RefrigerationCoolAndHeatPageViewModel RefrigerationCoolAndHeatPageVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<RefrigerationCoolAndHeatPageViewModel>();
            }
        }

        public AmbientAirPageViewModel AmbientAirPageVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<AmbientAirPageViewModel>();
            }
        }

        public MultiRoomPageViewModel MultiRoomPageVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MultiRoomPageViewModel>();
            }
        }

        /// <summary>
        /// ViewReportVM and ViewReportSubReadingsVM below are separate registrations, each with its
        /// own single instance.
        /// </summary>
        public ViewReportViewModel ViewReportVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ViewReportViewModel>();
            }
        }

        public PrinterScanPageViewModel PrinterScanPageVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<PrinterScanPageViewModel>();
            }
        }

        public EnergyPageViewModel EnergyPageVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<EnergyPageViewModel>();
            }
        }

        public GasRatePageViewModel GasRatePageVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<GasRatePageViewModel>();
            }
        }

        public PipeSizingPageViewModel PipeSizingPageVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<PipeSizingPageViewModel>();
            }
        }

        public ViewReportSubReadingsViewModel ViewReportSubReadingsVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ViewReportSubReadingsViewModel>();
            }
        }

        public AlertPageViewModel AlertPageVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<AlertPageViewModel>();
            }
        }

        /// <summary>
        /// BackupRestoreVM and PopupListPageVM appear here in the reverse of their registration
        /// order, which is harmless for the same by-type lookup reason.
        /// </summary>
        public BackupRestoreViewModel BackupRestoreVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<BackupRestoreViewModel>();
            }
        }

        /// <summary>
        /// As with every getter here, repeated reads return one shared PopupListPageViewModel, so
        /// anything one caller leaves on it is seen by the next caller.
        /// </summary>
        public PopupListPageViewModel PopupListPageVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<PopupListPageViewModel>();
            }
        }
    }
}
