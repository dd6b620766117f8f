/*
 * Holds a dat file's header as bindable properties, parsing tab-separated keyword lines into
 * fields and writing them back in a fixed order. The constructor first extracts values for the
 * given model type, which sets Model and ModelType before any line is read. It then fills the list
 * of allowed type numbers. ModelTypeNo and Model together build the preview image path. Most
 * editable fields raise PropertyChanged so bound controls update. Model, ModelType and the fields
 * from PThread onward raise nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace IfxEdit.Ifx
{
    public class IfxDatFileProperties : INotifyPropertyChanged
    {
        #region Definitions
        //Model stuff
        private string model = "UNKNOWNMODEL";
        /// <summary>
        /// ModelType is the header keyword, e.g. "SCREWTYPE". The line starting with it carries the
        /// type number, and CombinePropertiesToLines writes it as the first line.
        /// </summary>
        public string ModelType { get { return modeltype; } set { modeltype = value; } }
        private string modeltype = "UNKNOWNTYPE";
        /// <summary>
        /// Pads a one-character number with a leading zero, so "1" becomes "01" and an empty string
        /// becomes "0". The image path uses the current Model, so Model must be set first, e.g.
        /// screw with "01" gives "img/screw_01_detail.gif".
        /// </summary>
        public string ModelTypeNo
        {
            get { return modeltypeno; }
            set
            {
                Console.WriteLine("ModelTypeNo: " + modeltypeno + " to " + value);
                if (value.Length < 2) modeltypeno = "0" + value;
                else modeltypeno = value;
                ModelTypeImgSource = "img/" + model + "_" + modeltypeno + "_detail.gif";
                NotifyPropertyChanged();
                Console.WriteLine("Baue ImgSource: " + ModelTypeImgSource);
            }
        }
        private string modeltypeno = "00";
        
        /// <summary>
        /// Allowed type numbers for the type-number combobox, filled by SetModelTypeOptions. They
        /// are the same numbers as the sub-type images listed in the new dat file window.
        /// </summary>
        private ObservableCollection<string> modeltypenos = new ObservableCollection<string>();
        public ObservableCollection<string> ModelTypeNos { get { return modeltypenos; } set { modeltypenos = value; } }
        private ObservableCollection<string> punits = new ObservableCollection<string>() { "MM", "INCH" };
        public ObservableCollection<string> PUnits { get { return punits; } set { punits = value; } }
        /// <summary>
        /// Placeholder image path kept until ModelTypeNo is first assigned.
        /// </summary>
        private string modeltypeimgsource = "img/unknowntype.png";
        public string ModelTypeImgSource
        {
            get { return modeltypeimgsource; }
            set
            {
                modeltypeimgsource = value;
                NotifyPropertyChanged();
            }
        }
        //File-Property stuff - EditControls
        public string Model
        {
            // Model is the lower-case word used in the image path. It stays "UNKNOWNMODEL" for the
            // UNKNOWN type.
            get { return model; }
            set { model = value; }
        }
        private string punit = "MM";
        public string PUnit { get { return punit; } set { punit = value; NotifyPropertyChanged(); } }
        private string pinfo = "Info";
        public string PInfo { get { return pinfo; } set { pinfo = value; NotifyPropertyChanged(); } }
        private string phelptext = "";
        public string PHelpText { get { return phelptext; } set { phelptext = value; NotifyPropertyChanged(); } }
        private string psubinfo = "";
        public string PSubInfo { get { return psubinfo; } set { psubinfo = value; NotifyPropertyChanged(); } }
        private string psurface = "";
        public string PSurface { get { return psurface; } set { psurface = value; NotifyPropertyChanged(); } }
        private string paxis = "";
        public string PAxis { get { return paxis; } set { paxis = value; NotifyPropertyChanged(); } }
        private string porient = "";
        public string POrient { get { return porient; } set { porient = value; NotifyPropertyChanged(); } }
        private string pcbscr = "";
        public string PCbscr {
            get { return pcbscr; }
            set
            {
                pcbscr = value;
                NotifyPropertyChanged();
                Console.WriteLine("Set SBSCR: " + value);
            }
        }
        private string pcbnut = "";
        public string PCbnut { get { return pcbnut; } set { pcbnut = value; NotifyPropertyChanged(); } }

        /// <summary>
        /// The setters from here on raise no PropertyChanged, so changes made from code do not
        /// reach bound controls.
        /// </summary>
        private string pthread = "";
        public string PThread { get { return pthread; } set { pthread = value; } }
        private string prunout = "";
        public string PRunout { get { return prunout; } set { prunout = value; } }
        private string paddcb = "";
        public string PAddcb { get { return paddcb; } set { paddcb = value; } }
        private string petscr = "";
        public string PEtscr { get { return petscr; } set { petscr = value; } }
        private string pmuscr = "";
        public string PMuscr { get { return pmuscr; } set { pmuscr = value; } }
        private string ptol = "";
        public string PTol { get { return ptol; } set { ptol = value; } }
        private string pfamprt = "";
        public string PFamprt { get { return pfamprt; } set { pfamprt = value; } }
        private string pmust = "";
        public string PMust { get { return pmust; } set { pmust = value; } }
        private string pnot = "";
        public string PNot { get { return pnot; } set { pnot = value; } }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        public IfxDatFileProperties(List<string> iplist, IfxModelType imtype)
        {

            ExtractPropertiesFromLines(iplist, imtype);
            SetModelTypeOptions(imtype);
        }

        /// <summary>
        /// Rebuilds the header as tab-separated keyword lines, each ending in "\n". UNIT, INFO,
        /// SURFACE and AXIS are always written, even when empty. The other optional keywords are
        /// written only when non-empty. A value read from a LABEL line is written back under INFO.
        /// </summary>
        public string CombinePropertiesToLines()
        {
            string datafileheaderlines = ModelType + "\t" + ModelTypeNo + "\n";
            datafileheaderlines += "UNIT\t" + PUnit + "\n";
            datafileheaderlines += "INFO\t" + PInfo + "\n";
            if (PHelpText != "") datafileheaderlines += "HELPTEXT\t" + PHelpText + "\n";
            if (PSubInfo != "") datafileheaderlines += "SUBINFO\t" + PSubInfo + "\n";
            datafileheaderlines += "SURFACE\t" + PSurface + "\n";
            datafileheaderlines += "AXIS\t" + PAxis + "\n";
            if (POrient != "") datafileheaderlines += "ORIENT\t" + POrient + "\n";
            if (PCbscr != "") datafileheaderlines += "CBSCR\t" + PCbscr + "\n";
            if (PCbnut != "") datafileheaderlines += "CBNUT\t" + PCbnut + "\n";
            if (PThread != "") datafileheaderlines += "THREAD\t" + PThread + "\n";
            if (PRunout != "") datafileheaderlines += "RUNOUT\t" + PRunout + "\n";
            if (PAddcb != "") datafileheaderlines += "ADDCB\t" + PAddcb + "\n";
            if (PEtscr != "") datafileheaderlines += "ETSCR\t" + PEtscr + "\n";
            if (PMuscr != "") datafileheaderlines += "MUSCR\t" + PMuscr + "\n";
            if (PTol != "") datafileheaderlines += "TOL\t" + PTol + "\n";
            if (PFamprt != "") datafileheaderlines += "FAMPRT\t" + PFamprt + "\n";
            if (PMust != "") datafileheaderlines += "MUST\t" + PMust + "\n";
            if (PNot != "") datafileheaderlines += "NOT\t" + PNot + "\n";
            return datafileheaderlines;
        }

        /// <summary>
        /// Clears only PHelpText and PSubInfo. Every other field keeps its previous value when
        /// lines are extracted again into the same object.
        /// </summary>
        private void SetPropertiesToDefault()
        {
            PHelpText = "";
            PSubInfo = "";
        }

        /// <summary>
        /// Sets Model and ModelType from the type before reading any line. This order matters
        /// because the loop matches ModelType as a prefix and ModelTypeNo's setter uses Model for
        /// the image path.
        /// </summary>
        public void ExtractPropertiesFromLines(List<string> iplist, IfxModelType imtype)
        {
            SetPropertiesToDefault();
            switch (imtype)
            {
                case IfxModelType.UNKNOWN :
                    ModelType = "UNKNOWN";
                    break;
                case IfxModelType.SCREW:
                    Model = "screw";
                    ModelType = "SCREWTYPE";
                    break;
                case IfxModelType.WASHER:
                    Model = "washer";
                    ModelType = "WASHERTYPE";
                    break;
                case IfxModelType.NUT:
                    Model = "nut";
                    ModelType = "NUTTYPE";
                    break;
                case IfxModelType.INSERT:
                    Model = "insert";
                    ModelType = "INSERTTYPE";
                    break;
                case IfxModelType.PIN:
                    Model = "pin";
                    ModelType = "PINTYPE";
                    break;
            }
            // Each line is tested against every keyword rather than stopping at the first match,
            // so when a keyword repeats, the last matching line wins, and INFO and LABEL both fill
            // PInfo. Matching is by prefix. A matched line must contain a tab, because
            // Split('\t')[1] reads the second field.
            foreach (string s in iplist)
            {
                if (s.StartsWith(ModelType)) ModelTypeNo = s.Split('\t')[1];
                if (s.StartsWith("UNIT")) PUnit = s.Split('\t')[1];
                if (s.StartsWith("INFO")) PInfo = s.Split('\t')[1];
                if (s.StartsWith("LABEL")) PInfo = s.Split('\t')[1];
                if (s.StartsWith("HELPTEXT")) PHelpText = s.Split('\t')[1];
                if (s.StartsWith("SUBINFO")) PSubInfo = s.Split('\t')[1];
                // SURFACE, AXIS, ORIENT, MUST and NOT keep everything after the first tab,
                // including further tabs, e.g. "AXIS\t1\t0\t0" gives "1\t0\t0". The other keywords
                // keep only the second field, so "UNIT\tMM\tx" gives "MM".
                if (s.StartsWith("SURFACE")) PSurface = s.Substring(s.IndexOf('\t') + 1);
                if (s.StartsWith("AXIS")) PAxis = s.Substring(s.IndexOf('\t') + 1);
                if (s.StartsWith("ORIENT")) POrient = s.Substring(s.IndexOf('\t') + 1);
                if (s.StartsWith("CBSCR")) PCbscr = s.Split('\t')[1];
                if (s.StartsWith("CBNUT")) PCbnut = s.Split('\t')[1];
                if (s.StartsWith("THREAD")) PThread = s.Split('\t')[1];
                if (s.StartsWith("RUNOUT")) PRunout = s.Split('\t')[1];
                if (s.StartsWith("ADDCB")) PAddcb = s.Split('\t')[1];
                if (s.StartsWith("ETSCR")) PEtscr = s.Split('\t')[1];
                if (s.StartsWith("MUSCR")) PMuscr = s.Split('\t')[1];
                if (s.StartsWith("TOL")) PTol = s.Split('\t')[1];
                if (s.StartsWith("FAMPRT")) PFamprt = s.Split('\t')[1];
                if (s.StartsWith("MUST")) PMust = s.Substring(s.IndexOf('\t') + 1);
                if (s.StartsWith("NOT")) PNot = s.Substring(s.IndexOf('\t') + 1);
            }
        }

        /// <summary>
        /// Appends numbers to ModelTypeNos without clearing it, so a second call would add
        /// duplicate entries. UNKNOWN adds nothing.
        /// </summary>
        private void SetModelTypeOptions(IfxModelType imtype)
        {

            switch (imtype)
            {
                case IfxModelType.SCREW:
                    ModelTypeNos.Add("01");
                    ModelTypeNos.Add("02");
                    ModelTypeNos.Add("03");
                    ModelTypeNos.Add("20");
                    ModelTypeNos.Add("21");
                    ModelTypeNos.Add("40");
                    ModelTypeNos.Add("41");
                    ModelTypeNos.Add("60");
                    ModelTypeNos.Add("61");
                    ModelTypeNos.Add("81");
                    ModelTypeNos.Add("82");
                    ModelTypeNos.Add("99");
                    break;
                case IfxModelType.WASHER:
                    ModelTypeNos.Add("01");
                    ModelTypeNos.Add("02");
                    ModelTypeNos.Add("03");
                    ModelTypeNos.Add("04");
                    ModelTypeNos.Add("20");
                    ModelTypeNos.Add("40");
                    break;
                case IfxModelType.NUT:
                    ModelTypeNos.Add("01");
                    ModelTypeNos.Add("02");
                    ModelTypeNos.Add("20");
                    ModelTypeNos.Add("21");
                    ModelTypeNos.Add("50");
                    ModelTypeNos.Add("51");
                    ModelTypeNos.Add("52");
                    ModelTypeNos.Add("60");
                    ModelTypeNos.Add("62");
                    ModelTypeNos.Add("80");
                    ModelTypeNos.Add("99");
                    break;
                case IfxModelType.INSERT:
                    ModelTypeNos.Add("01");
                    ModelTypeNos.Add("02");
                    break;
                case IfxModelType.PIN:
                    ModelTypeNos.Add("01");
                    ModelTypeNos.Add("02");
                    break;
            }
        }

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

}
