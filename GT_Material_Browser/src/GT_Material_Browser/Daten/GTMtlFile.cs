using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using GT_Material_Browser.Enum;
using GTUI.ViewModel;

namespace GT_Material_Browser.Daten
{
    /// <summary>
    /// One material file: its parameters by name and the references they make. FileName is the
    /// path below the material folder, for example "sub\\A.mtl".
    /// </summary>
    public class GTMtlFile : GTBindableBaseNoValidation
    {
        public enum FileStatus
        {
            OK,
            FAILURE_WHILE_READ
        }

        private bool _changed;
        private string _materialName;
        private GTMaterialNameStatus _materialNameStatus;
        private FileStatus _status;

        public GTMtlFile(string fileName, FileInfo fInfo)
        {
            FileName = fileName;
            FInfo = fInfo;
        }

        public GTMtlFile(string fileName, string materialName, FileInfo fInfo) : this(fileName, fInfo)
        {
            MaterialName = materialName;
        }

        public bool Changed
        {
            get => _changed;
            set => SetProperty(ref _changed, value);
        }

        public string FileName { get; }

        public FileInfo FInfo { get; }

        public ObservableCollection<GTReference> MaterialReferences { get; } = new ObservableCollection<GTReference>();

        /// <summary>
        /// Setting the name compares it with the file name, ignoring case: Equal or Different.
        /// </summary>
        public string MaterialName
        {
            get => _materialName;
            set
            {
                SetProperty(ref _materialName, value);
                MaterialNameStatus = string.Equals(value, Path.GetFileNameWithoutExtension(FInfo.Name), StringComparison.OrdinalIgnoreCase)
                    ? GTMaterialNameStatus.Equal
                    : GTMaterialNameStatus.Different;
            }
        }

        public GTMaterialNameStatus MaterialNameStatus
        {
            get => _materialNameStatus;
            set => SetProperty(ref _materialNameStatus, value);
        }

        public Dictionary<string, GTParameter> Parameter { get; set; } = new Dictionary<string, GTParameter>();

        public FileStatus Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }

        /// <summary>
        /// Writes the file below the folder: the material's name line, then one block for every
        /// parameter that has a value. String values are written in single quotes; empty
        /// descriptions and access lines are left out.
        /// </summary>
        public void Serialize(string folder)
        {
            using (var writer = new StreamWriter(Path.Combine(folder, FileName), false, Encoding.Default))
            {
                writer.WriteLine("Name = " + MaterialName);

                foreach (var p in Parameter.Values.Where(x => x.Value != null))
                {
                    writer.WriteLine("{");
                    writer.WriteLine("    Name = " + p.Name);
                    writer.WriteLine("    Type = " + p.Type);
                    writer.WriteLine("    Default = " + (p.Type == "String" ? "'" + p.Value + "'" : p.Value));
                    if (!string.IsNullOrEmpty(p.Description))
                        writer.WriteLine("    Description = " + p.Description);
                    if (!string.IsNullOrEmpty(p.Access))
                        writer.WriteLine("    Access = " + p.Access);
                    writer.WriteLine("}");
                }
            }
        }

        protected override void ChangeSetting(string propertyName)
        {
        }
    }
}
