/*
 * Supplies a shared, lazily built list of dial types. Each entry pairs a DIALTYPE value with its
 * description text and a multiplier relative to one cubic foot per revolution. The list holds a
 * single entry: the one cubic foot per revolution dial, with multiplier 1.0.
 */
using System.Collections.Generic;
using DorviRen.Resources.Enums;

namespace DorviRen.Models
{
    public class DialTypeModel : GalaSoft.MvvmLight.ViewModelBase
    {
        static private List<DialTypeModel> _DialList = null;
        public DIALTYPE enumDialType { get; set; }
        public string sDialType { get; set; }
        public double dMultiplerFrom1ft3PerRev { get; set; }

        static public List<DialTypeModel> All
        {
            get
            {
                // The list is built on the first read and the same instance is returned
                // afterwards, so any edits callers make to it are seen by every reader.
                if(_DialList == null)
                {
                    _DialList = new List<DialTypeModel>()
                    {
                        new DialTypeModel() {enumDialType = DIALTYPE.DIAL1FT3PERREV, sDialType=DIALTYPE.DIAL1FT3PERREV.Description(), dMultiplerFrom1ft3PerRev=1.0},
                    };
                }
                return _DialList;
            }
        }

        public DialTypeModel()
        {

        }
    }
}
