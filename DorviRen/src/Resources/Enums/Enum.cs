/*
 * Defines the enumerations the app uses for pipe sizing results, pipe material, pressure,
 * temperature, vacuum, vibration and flow units, reading and report types, test and recording
 * states, and yes/no answers. Many members carry a System.ComponentModel Description attribute
 * holding label text, which is why that namespace is imported. Values are mostly implicit and
 * count up from zero in declaration order. A few explicit values (-1 for NONE and NOTSET, 20 for
 * HeatInput_Gross) change the numbering, so any stored or cast integer value changes if members
 * are reordered or inserted.
 */
using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
    /// <summary>
    /// Members 0 to 6 are copper sizes, 7 to 12 are steel sizes, and Pipe_MinSize through
    /// FlowRateIndex take 13 to 16.
    /// </summary>
    public enum PIPESIZE_RESULT_TYPE
    {
        [Description("8 mm = ")] Pipe_8_6, // copper(external dia = 8mm, internal dia = 6mm)
        [Description("10 mm = ")] Pipe_10_8, // copper (external dia = 10mm, internal dia = 8mm)
        [Description("12 mm = ")] Pipe_12_10, // copper (external dia = 12mm, internal dia = 10mm)
        [Description("15 mm = ")] Pipe_15_13, // copper (external dia = 15mm, internal dia = 13mm)
        [Description("22 mm = ")] Pipe_22_19, // copper (external dia 22mm, internal dia 19mm)
        [Description("28 mm = ")] Pipe_28_25, // copper (external dia=28mm, internal dia=25mm)
        [Description("35 mm = ")] Pipe_35_32, // copper (external dia=35mm)

        /// <summary>
        /// Steel members continue the count at 7 after Pipe_35_32 at 6. Their labels pair the
        /// millimetre size with an R size, and every pipe label ends with "= ".
        /// </summary>
        [Description("8/R¼ mm = ")] Pipe_8_R14, // steel(external dia = 8mm)
        [Description("10/R⅜ mm = ")] Pipe_10_R38, // steel(external dia=10mm)
        [Description("15/R½ mm = ")] Pipe_15_R12, // steel(external dia=15mm)
        [Description("20/R¾ mm = ")] Pipe_20_R34, // steel(external dia=20mm)
        [Description("25/R mm = ")] Pipe_25_R1, // steel(external dia=25mm)
        [Description("32/R1¼ mm = ")] Pipe_32_R114, // steel(external dia=32mm)

        Pipe_MinSize,
        Pipe_TotalLength_Metres,
        Pipe_TotalLength_Feet,
        FlowRateIndex,
        /// <summary>
        /// The explicit 20 leaves 17 to 19 unassigned, so HeatInput_Net is 21, GasRate 22,
        /// ToTalPipeLength_Meter 23 and ToTalPipeLength_Feet 24.
        /// </summary>
        HeatInput_Gross = 20,
        HeatInput_Net,

        GasRate,

        ToTalPipeLength_Meter,
        ToTalPipeLength_Feet,

        /// <summary>
        /// NONE is -1, so default(PIPESIZE_RESULT_TYPE) is Pipe_8_6 (0), not NONE.
        /// </summary>
        NONE = -1
    }
    public enum PIPETYPE
    {
        [Description("Copper")] COPPER,
        [Description("Steel")] STEEL
    }

    public enum PRESSUREUNITS
    {
        [Description("mBar")] MBAR,
        [Description("inH2O")] INH2O,
        [Description("mmH2O")] MMH2O,
        [Description("kPa")] KPA,
        [Description("PSI")] PSI,
        [Description("inHg")] INHG,
        [Description("mmHg")] MMHG,
        [Description("mH2O")] MH2O,
        [Description("hPa")] HPA,
    }

    // ratio or co/air free
    public enum RATIOORCOAIRFREE
    {
        RATIO,
        COAIRFREE
    }
    /// <summary>
    /// Values run from 0 for LETBYTIGHTNESS to 28 for MULTIROOM, so inserting a member shifts every
    /// later value.
    /// </summary>
    public enum READINGTYPE
    {
        [Description("Let-By Tightness")] LETBYTIGHTNESS,
        [Description("Live Pressure")] LIVEPRESSURE,
        [Description("Working Pressure")] WORKINGPRESSURE,
        [Description("Flue Gas Analysis")] FGA,
        [Description("Ambient CO")] AMBIENTCO,
        [Description("Diff Temp (1 Device)")] DIFFTEMP,
        [Description("Diff Temp (2 Devices)")] DIFFTEMP2X,

        [Description("Live CO2")] LIVECO2,
        [Description("Ambient CO2")] AMBIENTCO2,
        [Description("Live Temperature")] LIVETEMP,

        [Description("Gas Rate")] GASRATE,
        [Description("Pipe Sizing")] PIPESIZE,
        [Description("Live Anemometer")] LIVEANEMOMETER,

        [Description("Multi Average")] MULTIAVERAGE,
        [Description("Timed Average")] TIMEDAVERAGE,

        [Description("Live Vibration")] LIVEVIBRATION,
        [Description("Live CO")] LIVECO,
        [Description("Operating Pressure")] OPERATINGPRESSURE,
        [Description("Live Thermo Hygrometer")] LIVETHERMOHYGROMETER,

        [Description("Logger")] LOGGER,

        [Description("Superheat & Subcooling")] SUPERHEATANDSUBCOOLING,
        [Description("Cool & Heat")] COOLANDHEAT,
        [Description("Live Vacuum Gauge")] LIVEVACUUMGAUGE,
        /// <summary>
        /// The labels "Graph" and "Record List" do not contain the vacuum gauge wording that these
        /// member names carry.
        /// </summary>
        [Description("Graph")] GRAPHVACUUMGAUGE,
        [Description("Record List")] LISTVACUUMGAUGE,

        [Description("Ambient Air")] AMBIENTAIR,

        [Description("Device Clamp Meter")] LIVEDEVICECLAMPMETER,

        [Description("Live Clamp Meter")] LIVECLAMPMETER,

        [Description("Multi Room")] MULTIROOM

    }
    public enum REPORTSAVEASTYPE
    {
        [Description("PDF Only")] PDF,
        [Description("CSV Only")] CSV,
        [Description("Both PDF & CSV")] BOTH_PDF_AND_CSV
    }
    public enum REPORTVIEWTYPE
    {
        NEWTESTINGREADING,
        OPENJOB,
        CLOSEDJOB,
        SIGNOFFJOB
    }
    public enum SHOWHIDE
    {
        [Description("Hide")]
        HIDE ,
        [Description("Show")]
        SHOW,
    }
    /// <summary>
    /// Here NONE is 0 and so is the default. MULTIAVERAGE and TIMEDAVERAGE are 1 and 2, not the 13
    /// and 14 of the same-named READINGTYPE members, so an integer cast between the two enums does
    /// not match them.
    /// </summary>
    public enum SP555ORSP565TESTTYPE
    {
        NONE,
        MULTIAVERAGE,
        TIMEDAVERAGE
    }
    public enum STARTORCANCEL
    {
        START,
        CANCEL
    }
    public enum TEMPERATUREUNITS
    {
        [Description("°C")] DegC,
        [Description("°F")] DegF,
    }

    /// <summary>
    /// Each of the three phases has preparation, progress and complete states that share one label,
    /// so the label alone cannot tell the step apart. FINISH is 9 and NONE is 10.
    /// </summary>
    public enum TIGHTNESS_TEST_STATES
    {
        [Description("Let-By Test")] LETBYTEST_PREPARATION,
        [Description("Let-By Test")] LETBYTEST_PROGRESS,
        [Description("Let-By Test")] LETBYTEST_COMPLETE,

        [Description("Stabilisation Period")] STABILISATIONPERIOD_PREPARATION,
        [Description("Stabilisation Period")] STABILISATIONPERIOD_PROGRESS,
        [Description("Stabilisation Period")] STABILISATIONPERIOD_COMPLETE,

        [Description("Tightness Test")] TIGHTNESSTEST_PREPARATION,
        [Description("Tightness Test")] TIGHTNESSTEST_PROGRESS,
        [Description("Tightness Test")] TIGHTNESSTEST_COMPLETE,

        FINISH,
        NONE
    }

    public enum VACUUMGAUGE_UNIT
    {
        [Description("Pa")] Pa,
        [Description("PSIA")] PSIA,
        [Description("Microns")] Microns,
        [Description("mTorr")] mTorr,
        [Description("Torr")] Torr,
        [Description("mbar")] mbar,
        [Description("inHg")] inhg,
        [Description("")] Initilize
    }
    public enum VACUUMRECORD_STATE
    {
        /// <summary>
        /// Each label differs from its member name: Ready carries "Start", START carries "Stop",
        /// and STOP and SAVE both carry "Save".
        /// </summary>
        [Description("Start")] Ready,
        [Description("Stop")] START,
        [Description("Save")] STOP,
        [Description("Save")] SAVE,
        NONE
    }
    public enum VIBRATION_VELOCITYUNITS
    {
        [Description("mm/s")] MMS,
        [Description("inch/s")] INCHS
    }

    public enum VOLUMEFLOWUNITS
    {
        [Description("CFM")] CFM,
        [Description("CMM")] CMM
    }

    public enum WORKINGPRESSURESTANDARD
    {
        /// <summary>
        /// Each standard's mBar range exists only as label text; the enum holds no numeric limits.
        /// </summary>
        [Description("BS6400 (19 to 23 mBar)")] BS6400,
        [Description("IGEM 13 (18.5 to 23 mBar)")] IGEM13

    }
    public enum YESNO
    {
        /// <summary>
        /// NOTSET is -1, so default(YESNO) is YES (0), not NOTSET.
        /// </summary>
        [Description("Not Set")] NOTSET = -1,
        [Description("Yes")] YES,
        [Description("No")] NO
    }

    public enum YESNONA
    {
        /// <summary>
        /// NA is 2. YES and NO keep the same values as in YESNO.
        /// </summary>
        [Description("Not Set")] NOTSET = -1,
        [Description("Yes")] YES,
        [Description("No")] NO,
        [Description("N/A")] NA
    }

}
