/*
 * Loads material (.mtl) files from a chosen folder and parses each brace-delimited parameter block
 * into GTMtlFile objects. It merges every parameter name into OBS_parameter, the shared column
 * list that the editing dialogs and grid callbacks act on. Reference lists for cross-hatch
 * patterns, a global .dmt appearance file, .bnd bend tables and graphics-library textures are read
 * from their own paths, and each material reference is checked against them to set its status and
 * mark list entries as used. Paths and the subfolder switch are restored from Settings in the
 * constructor, and assigning a path property re-reads its list and re-checks references. Dialogs
 * are single reused instances shown as flyouts through WeakReferenceMessenger, with button
 * handlers attached on open and detached on close, while headerName, multiTypeP and paramD carry
 * the target from the opening call to the OK handler.
 */
using GT_Material_Browser;
using GT_Material_Browser.Daten;
using GT_Material_Browser.Enum;
using GT_Material_Browser.Properties;
using GT_Material_Browser.UI;
using GT_Material_Browser.ViewModel;
using GTUI.i18n;
using GTUI.Messages;
using MahApps.Metro.Controls.Dialogs;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Win = System.Windows.Forms;

namespace GTUI.ViewModel
{
    /// <summary>
    /// Holds the loaded files, the merged parameter list and the four reference lists. Most public
    /// methods are called from the view with a file and a column header, and they open a flyout
    /// whose OK handler finishes the work.
    /// </summary>
    internal class GTStartPageViewModel : GTBindableBaseNoValidation, IGTHasReset
    {
        /// <summary>
        /// Sentinel returned by CheckEnteredValue and CheckReal when input is rejected; callers
        /// compare against it instead of a bool, so a real value equal to this text would be
        /// treated as rejected.
        /// </summary>
        private const string invalid = "invalid";
        /// <summary>
        /// Resource key used as the title of warning dialogs, both directly as a key and through
        /// app.Resources lookups.
        /// </summary>
        private const string caution = "MatBro_Caution";
        /// <summary>
        /// The running WPF application, kept for its Resources dictionary, from which every message
        /// title and text below is looked up.
        /// </summary>
        private readonly Application app;
        /// <summary>
        /// Filled by Save_Click and emptied by SaveChanges whatever the user answered, so the next
        /// save starts from an empty list instead of adding files twice.
        /// </summary>
        private readonly List<GTMtlFile> changedFiles;
        /// <summary>
        /// The dialog fields are created once in the constructor and reused for every open;
        /// handlers are attached when a dialog opens and detached on its OK or Cancel path.
        /// </summary>
        private readonly GTCopyFileDialog copyFileDialog;
        private readonly GTDeleteParameterDialog delDialog;
        /// <summary>
        /// Merged-list entries chosen for deletion in Delete_OK_Click, consumed by DeleteParameter
        /// after the user confirms.
        /// </summary>
        private readonly List<GTListParameter> deleteParameter;
        /// <summary>
        /// Names picked in the delete dialog; Delete_Click leaves out names already in it when
        /// filling the list box.
        /// </summary>
        private readonly List<string> delParameterList;
        private readonly GTSelectDescriptionDialog descriptionDialog;
        private readonly GTAddParameterDialog dialog;
        private readonly GTIfThenDialog ifThenDialog;

        private readonly GTSelectParameterType selectPDialog;
        private readonly GTSetParameterValue setPValue;
        private readonly GTSplitDialog splitDialog;
        /// <summary>
        /// Target parameter names picked in the split dialog, in the order they were added;
        /// SplitParameterValue assigns the split parts to them by this order.
        /// </summary>
        private readonly List<string> splitParameterList;

        private GTDelegateCommand _addClickCommand;

        private TrulyObservableCollection<GTSimpleMatRef> _bendTableList;
        private bool _check;
        private bool _commandActivate;
        private string _crossHatchDir;
        private GTDelegateCommand _deleteClickCommand;

        private TrulyObservableCollection<GTDmtAppearance> _dmtAppearanceList;
        private string _globalDmtPath;

        private GTDelegateCommand _graphicsLibCommand;
        private string _graphicsLibDir;

        private TrulyObservableCollection<GTMtlFile> _mtl_files;
        private TrulyObservableCollection<GTListParameter> _OBS_parameter;
        private GTDelegateCommand _ordnerClickCommand;
        private string _ordnerClickCommandText;

        private TrulyObservableCollection<GTCrossHatch> _patHatchList;
        private GTDelegateCommand _pathUpdateCommand;
        private GTDelegateCommand _reloadClickCommand;

        private GTDelegateCommand _saveClickCommand;
        private GTDelegateCommand _selectCrosshatchDirCommand;
        private GTDelegateCommand _selectGlobalDmtCommand;
        private string _sheetMetDir;

        private GTDelegateCommand _sheetMetDirCommand;
        private bool _showBendTableDetails;
        private bool _showCrossHatchDetails;
        private bool _showGlobalDmtDetails;
        private bool _showTextureDetails;

        private GTDelegateCommand _subFolderCommand;
        /// <summary>
        /// Column name set by the methods that open a bulk-edit flyout (create, if-then, set value,
        /// split) and read again in their OK handlers.
        /// </summary>
        private string headerName;
        /// <summary>
        /// The file parameter being validated or retyped, set by CheckValue and SelectType and read
        /// later by SetCheckedValue and Select_OK_Button_Click.
        /// </summary>
        private GTParameter multiTypeP;
        /// <summary>
        /// Search depth for GetAllFiles, switched between top directory only and all subdirectories
        /// by SubFolder_Checked and by the saved subfolder setting.
        /// </summary>
        private SearchOption option;
        /// <summary>
        /// Merged-list entry whose description dialog is open; Description_OK_Button_Click uses its
        /// name to find the parameter in every file.
        /// </summary>
        private GTListParameter paramD;

        private TrulyObservableCollection<GTSimpleMatRef> textureFiles;

        #region Binding-Variablen

        public GTDelegateCommand AddClickCommand
        {
            get { return _addClickCommand; }
            set { this.SetProperty(ref this._addClickCommand, value); }
        }

        public TrulyObservableCollection<GTSimpleMatRef> BendTableList
        {
            get { return _bendTableList; }
            set { this.SetProperty(ref this._bendTableList, value); }
        }

        public bool Check
        {
            get { return _check; }
            set { this.SetProperty(ref this._check, value); }
        }

        public bool CommandActivate
        {
            get { return _commandActivate; }
            set { this.SetProperty(ref this._commandActivate, value); }
        }

        /// <summary>
        /// Folder of hatch patterns; the matching details panel is shown only when both this folder
        /// and the main folder exist.
        /// </summary>
        public string CrossHatchDir
        {
            get { return _crossHatchDir; }
            set
            {
                // When SetProperty reports no change, the reload below is skipped, so assigning
                // the same path again does not re-read the directory.
                if (!this.SetProperty(ref this._crossHatchDir, value))
                    return;

                // The list is rebuilt before the per-file check so each hatch reference is
                // compared against the new folder's patterns.
                this.GetPatHatchList();

                foreach (GTMtlFile file in this._mtl_files)
                {
                    this.CheckHatchRef(file);
                }

                ShowCrossHatchDetails = ShowDetails(value);
            }
        }

        public GTDelegateCommand DeleteClickCommand
        {
            get { return _deleteClickCommand; }
            set { this.SetProperty(ref this._deleteClickCommand, value); }
        }

        public TrulyObservableCollection<GTDmtAppearance> DmtAppearanceList
        {
            get { return _dmtAppearanceList; }
            set { this.SetProperty(ref this._dmtAppearanceList, value); }
        }

        /// <summary>
        /// Path to a single .dmt file that holds all appearances; textures referenced by those
        /// appearances are resolved later against TextureFiles.
        /// </summary>
        public string GlobalDmtPath
        {
            get { return _globalDmtPath; }
            set
            {
                if (!this.SetProperty(ref this._globalDmtPath, value))
                    return;

                this.ReadGlobalDmt();
                // Texture usage flags are cleared here because the appearance check below sets
                // them again only for textures reached through the new appearance list.
                this.ResetTexturesUsed();

                foreach (GTMtlFile file in this._mtl_files)
                {
                    this.CheckAppearanceRef(file);
                }

                // The flag is true because this path names a file, not a folder, so ShowDetails
                // tests it with File.Exists.
                ShowGlobalDmtDetails = ShowDetails(value, true);
            }
        }

        public GTDelegateCommand GraphicsLibCommand
        {
            get { return _graphicsLibCommand; }
            set { this.SetProperty(ref this._graphicsLibCommand, value); }
        }

        /// <summary>
        /// Graphics library folder; textures are looked up in its "textures" subfolder when that
        /// exists, otherwise in the folder itself.
        /// </summary>
        public string GraphicsLibDir
        {
            get { return _graphicsLibDir; }
            set
            {
                if (!this.SetProperty(ref this._graphicsLibDir, value))
                    return;

                this.ReadGraphicsLibDir();

                foreach (GTMtlFile file in this._mtl_files)
                {
                    // Only the status of already attached texture references is re-evaluated here;
                    // the appearance-to-texture links themselves are rebuilt only when the .dmt
                    // path changes or files are reloaded.
                    this.CheckTextureRefs(file);
                }

                ShowTextureDetails = ShowDetails(value);
            }
        }

        public TrulyObservableCollection<GTMtlFile> mtl_files
        {
            get { return _mtl_files; }
            set { this.SetProperty(ref this._mtl_files, value); }
        }

        public TrulyObservableCollection<GTListParameter> OBS_parameter
        {
            get { return _OBS_parameter; }
            set { this.SetProperty(ref this._OBS_parameter, value); }
        }

        public GTDelegateCommand OrdnerClickCommand
        {
            get { return _ordnerClickCommand; }
            set { SetProperty(ref this._ordnerClickCommand, value); }
        }

        /// <summary>
        /// Main folder of the .mtl files. All four detail flags depend on it because ShowDetails
        /// requires this folder to exist before it tests any reference path.
        /// </summary>
        public string OrdnerClickCommandText
        {
            get { return _ordnerClickCommandText; }
            set
            {
                if (!this.SetProperty(ref this._ordnerClickCommandText, value))
                    return;

                ShowCrossHatchDetails = ShowDetails(CrossHatchDir);
                ShowGlobalDmtDetails = ShowDetails(GlobalDmtPath, true);
                ShowTextureDetails = ShowDetails(GraphicsLibDir);
                ShowBendTableDetails = ShowDetails(SheetMetDir);
            }
        }

        public TrulyObservableCollection<GTCrossHatch> PatHatchList
        {
            get { return _patHatchList; }
            set { this.SetProperty(ref this._patHatchList, value); }
        }

        public GTDelegateCommand PathUpdateCommand
        {
            get { return _pathUpdateCommand; }
            set { this.SetProperty(ref this._pathUpdateCommand, value); }
        }

        public GTDelegateCommand ReloadClickCommand
        {
            get { return _reloadClickCommand; }
            set { this.SetProperty(ref this._reloadClickCommand, value); }
        }

        public GTDelegateCommand SaveClickCommand
        {
            get { return _saveClickCommand; }
            set { this.SetProperty(ref this._saveClickCommand, value); }
        }

        public GTDelegateCommand SelectCrosshatchDirCommand
        {
            get { return _selectCrosshatchDirCommand; }
            set { this.SetProperty(ref this._selectCrosshatchDirCommand, value); }
        }

        public GTDelegateCommand SelectGlobalDmtCommand
        {
            get { return _selectGlobalDmtCommand; }
            set { this.SetProperty(ref this._selectGlobalDmtCommand, value); }
        }

        /// <summary>
        /// Folder of .bnd bend-table files, searched without subfolders.
        /// </summary>
        public string SheetMetDir
        {
            get { return _sheetMetDir; }
            set
            {
                if (!this.SetProperty(ref this._sheetMetDir, value))
                    return;

                this.ReadSheetMetDir();

                foreach (GTMtlFile file in this._mtl_files)
                {
                    this.CheckBendTableRef(file);
                }

                ShowBendTableDetails = ShowDetails(value);
            }
        }

        public GTDelegateCommand SheetMetDirCommand
        {
            get { return _sheetMetDirCommand; }
            set { this.SetProperty(ref this._sheetMetDirCommand, value); }
        }

        public bool ShowBendTableDetails
        {
            get { return _showBendTableDetails; }
            set { this.SetProperty(ref this._showBendTableDetails, value); }
        }

        public bool ShowCrossHatchDetails
        {
            get { return _showCrossHatchDetails; }
            set { this.SetProperty(ref this._showCrossHatchDetails, value); }
        }

        public bool ShowGlobalDmtDetails
        {
            get { return _showGlobalDmtDetails; }
            set { this.SetProperty(ref this._showGlobalDmtDetails, value); }
        }

        public bool ShowTextureDetails
        {
            get { return _showTextureDetails; }
            set { this.SetProperty(ref this._showTextureDetails, value); }
        }

        public GTDelegateCommand SubFolderCommand
        {
            get { return _subFolderCommand; }
            set { this.SetProperty(ref this._subFolderCommand, value); }
        }

        public TrulyObservableCollection<GTSimpleMatRef> TextureFiles
        {
            get { return textureFiles; }
            set { this.SetProperty(ref this.textureFiles, value); }
        }

        #endregion Binding-Variablen

        /// <summary>
        /// The order of the settings restore matters: the subfolder option is set before the first
        /// load so GetAllFiles uses the saved depth, and the main folder is loaded before the
        /// reference paths so their setters can mark entries used and check references against
        /// files that are already present.
        /// </summary>
        public GTStartPageViewModel()
        {
            this._sheetMetDirCommand = new GTDelegateCommand(SelectSheetMetDir);
            this._graphicsLibCommand = new GTDelegateCommand(SelectGraphicsLib);
            this._selectGlobalDmtCommand = new GTDelegateCommand(SelectGlobalDmt);
            this._selectCrosshatchDirCommand = new GTDelegateCommand(SelectCrosshatchDir);
            this._ordnerClickCommand = new GTDelegateCommand(ShowFolderBrowserDialog);
            this._saveClickCommand = new GTDelegateCommand(Save_Click);
            this._addClickCommand = new GTDelegateCommand(Add_Click);
            this._deleteClickCommand = new GTDelegateCommand(Delete_Click);
            this._reloadClickCommand = new GTDelegateCommand(Reload_Click);
            this._pathUpdateCommand = new GTDelegateCommand(Path_Update);
            this._subFolderCommand = new GTDelegateCommand(SubFolder_Checked);

            this._mtl_files = new TrulyObservableCollection<GTMtlFile>();
            this._OBS_parameter = new TrulyObservableCollection<GTListParameter>();
            this.changedFiles = new List<GTMtlFile>();
            this.deleteParameter = new List<GTListParameter>();
            this.splitParameterList = new List<string>();
            this.delParameterList = new List<string>();
            this._dmtAppearanceList = new TrulyObservableCollection<GTDmtAppearance>();
            this._patHatchList = new TrulyObservableCollection<GTCrossHatch>();
            this._bendTableList = new TrulyObservableCollection<GTSimpleMatRef>();
            this.textureFiles = new TrulyObservableCollection<GTSimpleMatRef>();

            this.dialog = new GTAddParameterDialog();
            this.delDialog = new GTDeleteParameterDialog();
            this.splitDialog = new GTSplitDialog();
            this.ifThenDialog = new GTIfThenDialog();
            this.setPValue = new GTSetParameterValue();
            this.descriptionDialog = new GTSelectDescriptionDialog();
            this.selectPDialog = new GTSelectParameterType();
            this.copyFileDialog = new GTCopyFileDialog();

            // Application.Current is captured once; resource lookups in handlers and callbacks go
            // through this field.
            this.app = Application.Current;
            option = SearchOption.TopDirectoryOnly;

            // The properties are assigned the same command objects already stored in their fields.
            OrdnerClickCommand = _ordnerClickCommand;
            SaveClickCommand = _saveClickCommand;
            AddClickCommand = _addClickCommand;
            DeleteClickCommand = _deleteClickCommand;
            ReloadClickCommand = _reloadClickCommand;
            PathUpdateCommand = _pathUpdateCommand;
            SubFolderCommand = _subFolderCommand;
            SelectGlobalDmtCommand = _selectGlobalDmtCommand;
            SelectCrosshatchDirCommand = _selectCrosshatchDirCommand;

            // A saved subfolder setting of true switches the search to all directories before any
            // file is read.
            Check = Settings.Default.SubfolderSetting;
            if (Check)
                option = SearchOption.AllDirectories;

            // Assigning the folder text first updates the four detail flags, which are still false
            // here because the other paths are not set yet; each reference setter below updates
            // its own flag.
            if (Settings.Default.PathSetting != "")
            {
                OrdnerClickCommandText = Settings.Default.PathSetting;
                GetAllFiles(OrdnerClickCommandText);
            }

            // Each of these assignments runs the property setter, which reads the reference list
            // and re-checks every loaded file, so the first load's CheckAllRefs against empty
            // lists is corrected here.
            if (Settings.Default.GlobalDmtSetting != "")
            {
                GlobalDmtPath = Settings.Default.GlobalDmtSetting;
            }

            if (Settings.Default.CrossHatchSetting != "")
            {
                CrossHatchDir = Settings.Default.CrossHatchSetting;
            }

            if (Settings.Default.SheetMetalSetting != "")
            {
                SheetMetDir = Settings.Default.SheetMetalSetting;
            }

            if (Settings.Default.GraphicsLibSetting != "")
            {
                GraphicsLibDir = Settings.Default.GraphicsLibSetting;
            }
        }

        public void Reset()
        {
        }

        protected override void ChangeSetting(string propertyName)
        {
        }

        /// <summary>
        /// Validates text typed into a grid cell for a Real or Integer parameter of the given file,
        /// writes the normalized or restored value back, and returns false only when the input was
        /// rejected. Parameters of any other type, or a missing column, return true without checks.
        /// For example "7.85 g/cm^3" in PTC_MASS_DENSITY becomes "7.850000e+00 g/cm^3".
        /// </summary>
        public bool CheckValue(GTMtlFile mtlfile, string columnheader, string text)
        {
            if (mtlfile.Parameter.Values.Any(x => x.Name == columnheader && x.Type == "Real"))
            {
                multiTypeP = mtlfile.Parameter.Values.Where(x => x.Name == columnheader && x.Type == "Real").ElementAt(0);

                // The file is looked up again in mtl_files by FileName and the parameter by name;
                // ElementAt(0) takes the first match in each case.
                var p = mtl_files.Where(x => x.FileName == mtlfile.FileName).ElementAt(0).Parameter.Values
                    .Where(x => x.Name == multiTypeP.Name).ElementAt(0);

                // A parameter still marked Red may be left empty: the unset flag lets an empty
                // entry through instead of rejecting it.
                string check = this.CheckEnteredValue(columnheader, text, p.Unset == "Red");
                this.SetCheckedValue(text, check, p);

                if (check == invalid)
                    return false;
            }
            else if (mtlfile.Parameter.Values.Any(x => x.Name == columnheader && x.Type == "Integer"))
            {
                multiTypeP = mtlfile.Parameter.Values.Where(x => x.Name == columnheader && x.Type == "Integer")
                    .ElementAt(0);

                var p = mtl_files.Where(x => x.FileName == mtlfile.FileName).ElementAt(0).Parameter.Values
                    .Where(x => x.Name == multiTypeP.Name).ElementAt(0);

                string check = this.CheckEnteredValue(columnheader, text, p.Unset == "Red");
                this.SetCheckedValue(text, check, p);

                if (check == invalid)
                    return false;
            }

            // Reached for valid input and for columns whose parameter is neither Real nor Integer.
            return true;
        }

        /// <summary>
        /// Opens the copy flyout for one file. The file is stored as the dialog's DataContext,
        /// which is how CopyFile_Ok_Click later finds the source.
        /// </summary>
        public void CopyFile(GTMtlFile file)
        {
            this.copyFileDialog.DataContext = file;

            this.copyFileDialog.Header.Content =
                GTLangUtil.GetTranslation("MatBro_CopyFileTitle", file.MaterialName);

            // Suggests "<MaterialName>_copy", for example "STEEL_copy"; the OK handler adds ".mtl"
            // if missing.
            this.copyFileDialog.enteredName.Text = file.MaterialName + "_copy";

            WeakReferenceMessenger.Default.Send(
                new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true, this.copyFileDialog));
            // Focus and select-all run after the flyout is requested so the suggested name can be
            // typed over at once.
            this.copyFileDialog.enteredName.Focus();
            this.copyFileDialog.enteredName.SelectAll();

            this.copyFileDialog.OK_Button.Click += this.CopyFile_Ok_Click;
            this.copyFileDialog.Cancel_Button.Click += this.CopyFile_Cancel_Click;
        }

        /// <summary>
        /// Asks for confirmation before giving every file an empty value for this column; the
        /// answer is handled by CreateParamForAll, which reads headerName stored here.
        /// </summary>
        public void CreateParameterForAll(string hName)
        {
            this.headerName = hName;

            WeakReferenceMessenger.Default.Send(new GTAskUserMessage(caution,
                "MatBro_Warning_CreateParam_Message",
                null, hName,
                MessageDialogStyle.AffirmativeAndNegative, CreateParamForAll));
        }

        /// <summary>
        /// Clears one cell: the value becomes null, Red marks it as unset, and Changed makes
        /// Save_Click include the file. The parameter stays in the file's dictionary.
        /// </summary>
        public void DeleteInFile(GTMtlFile delFile, string columnName)
        {
            delFile.Parameter[columnName].Value = null;
            delFile.Parameter[columnName].Unset = "Red";
            delFile.Parameter[columnName].Changed = true;
        }

        /// <summary>
        /// Opens the description chooser for one column. Names containing "PTC_" and TEMPERATURE
        /// are skipped, the same names AddParameterToList marks LightGray.
        /// </summary>
        public void DescriptionClick(GTListParameter param)
        {
            this.paramD = param;

            if (!this.paramD.Name.Contains("PTC_") && this.paramD.Name != "TEMPERATURE")
            {
                // The combo box, its text and the name field are reset because the same dialog
                // instance keeps its contents from the previous open.
                this.descriptionDialog.TypBox.Items.Clear();
                this.descriptionDialog.TypBox.Text = "";
                this.descriptionDialog.pName.Text = "";

                var descriptionList = new List<string>();

                // Gathers each distinct non-null description used for this parameter across all
                // files, in file order, as choices for the combo box; the user can also type a new
                // one.
                foreach (var file in this.mtl_files)
                {
                    if (file.Parameter.Values.Any(x => x.Name == this.paramD.Name))
                    {
                        var p = file.Parameter.Values
                            .Where(x => x.Name == this.paramD.Name).ElementAt(0);

                        if (p.Description != null)
                        {
                            if (!descriptionList.Contains(p.Description))
                                descriptionList.Add(p.Description);
                        }
                    }
                }

                foreach (var x in descriptionList)
                {
                    this.descriptionDialog.TypBox.Items.Add(x);
                }

                this.descriptionDialog.pName.Text = this.paramD.Name;
                WeakReferenceMessenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true,
                    this.descriptionDialog));
                this.descriptionDialog.OK_Button.Click += this.Description_OK_Button_Click;
            }
        }

        /// <summary>
        /// Opens the find-and-replace flyout for one column with empty fields; IfThen_OK_Click does
        /// the replacement.
        /// </summary>
        public void IfThenClick(string hName)
        {
            this.headerName = hName;

            this.ifThenDialog.enteredIf.Text = "";
            this.ifThenDialog.enteredThen.Text = "";
            this.ifThenDialog.pName.Text = this.headerName;
            WeakReferenceMessenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true, this.ifThenDialog));
            this.ifThenDialog.OK_Button.Click += this.IfThen_OK_Click;
            this.ifThenDialog.Cancel_Button.Click += this.IfThen_Cancel_Click;
        }

        /// <summary>
        /// An empty or unset path clears the table. An invalid path only shows a warning and keeps
        /// the current data.
        /// </summary>
        public void Path_Update()
        {
            if (!string.IsNullOrEmpty(OrdnerClickCommandText))
            {
                if (new DirectoryInfo(OrdnerClickCommandText).Exists)
                {
                    // A valid folder is reloaded through the same path as the reload button with
                    // the answer already given, so the selected columns are saved before the lists
                    // are cleared.
                    this.ReloadFiles(MessageDialogResult.Affirmative);
                }
                else
                {
                    WeakReferenceMessenger.Default.Send(new GTAskUserMessage(
                        app.Resources["MatBro_InvalidPath"].ToString(),
                        app.Resources["MatBro_InvalidPath_Message"].ToString(),
                        MessageDialogStyle.Affirmative));
                }
            }
            else
            {
                this.mtl_files.Clear();
                this.OBS_parameter.Clear();
            }
        }

        /// <summary>
        /// Stores the selected columns in the settings, ordered by their Index; LoadSavedParameter
        /// later reapplies them by name after the next load.
        /// </summary>
        public void SaveSavedParameter()
        {
            var ls = new List<GTListParameter>();

            foreach (GTListParameter l in this.OBS_parameter.OrderBy(y => y.Index).Where(x => x.Selected))
            {
                ls.Add(l);
            }

            Settings.Default.ParameterSetting = ls;
        }

        /// <summary>
        /// Opens the type chooser when the file's parameter for this column has a comma-separated
        /// type. Such types come from the merged list: AddParameterToList joins differing types,
        /// for example "Real, Integer", and AddParamToAllFiles copies that joined type to files
        /// that lacked the parameter.
        /// </summary>
        public void SelectType(GTMtlFile mtlfile, string columnheader, string text)
        {
            this.selectPDialog.TypBox.Items.Clear();

            if (mtlfile.Parameter.Values.Any(x => x.Name == columnheader && x.Type.Contains(",")))
            {
                multiTypeP = mtlfile.Parameter.Values.Where(x => x.Name == columnheader && x.Type.Contains(","))
                    .ElementAt(0);
                this.selectPDialog.pName.Text = columnheader;
                // Splitting "Real, Integer" yields "Real" and " Integer"; the items are added
                // exactly as split.
                foreach (var i in multiTypeP.Type.Split(','))
                {
                    this.selectPDialog.TypBox.Items.Add(i);
                }

                WeakReferenceMessenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true,
                    this.selectPDialog));
                this.selectPDialog.OK_Button.Click += this.Select_OK_Button_Click;
            }
        }

        /// <summary>
        /// For files whose material name differs from the file name, the name becomes the file name
        /// without extension, for example "STEEL" for STEEL.mtl, and the file is marked changed so
        /// it is written on save.
        /// </summary>
        public void SetMaterialName()
        {
            foreach (var file in this.mtl_files.Where(x => x.MaterialNameStatus == GTMaterialNameStatus.Different))
            {
                file.MaterialName = Path.GetFileNameWithoutExtension(file.FInfo.FullName);
                file.MaterialNameStatus = GTMaterialNameStatus.Changed;
                file.Changed = true;
            }
        }

        /// <summary>
        /// Opens the set-value flyout for one column; Set_OK_Button_Click writes the validated
        /// value into the files.
        /// </summary>
        public void SetValueClick(string hName)
        {
            this.headerName = hName;

            this.setPValue.enteredValue.Text = "";
            this.setPValue.pName.Text = this.headerName;
            WeakReferenceMessenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true, this.setPValue));
            this.setPValue.OK_Button.Click += this.Set_OK_Button_Click;
            this.setPValue.Cancel_Button.Click += this.Set_Cancel_Button_Click;
        }

        /// <summary>
        /// Opens the split flyout with ";" as separator and "'-'" as the fallback value, and clears
        /// any targets from a previous open.
        /// </summary>
        public void SplitParameter(string hName)
        {
            this.headerName = hName;

            this.splitDialog.enteredSplit.Text = ";";
            this.splitDialog.enteredFallback.Text = "'-'";

            this.splitDialog.parameterList.Items.Clear();
            this.splitParameterList.Clear();
            this.splitDialog.pName.Text = this.headerName;

            WeakReferenceMessenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true, this.splitDialog));

            this.splitDialog.minus.Click += this.Split_Minus_Click;
            this.splitDialog.plus.Click += this.Split_Plus_Click;
            this.splitDialog.OK_Button.Click += this.Split_OK_Click;
            this.splitDialog.Cancel_Button.Click += this.Split_Cancel_Click;
        }

        /// <summary>
        /// Opens the add-parameter flyout; OK_Button_Click validates the name and
        /// Cancel_Button_Click closes it.
        /// </summary>
        private void Add_Click()
        {
            WeakReferenceMessenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true, this.dialog));
            this.dialog.OK_Button.Click += this.OK_Button_Click;
            this.dialog.Cancel_Button.Click += this.Cancel_Button_Click;
        }

        /// <summary>
        /// Registers one parsed parameter both in the file's dictionary and in the merged list. A
        /// name already in the file is kept, so a duplicate block in the same file is dropped. For
        /// a name already in the merged list, a new type is appended, and a new description is
        /// appended with the entry turned Red to show that files disagree.
        /// </summary>
        private void AddParameterToList(GTMtlFile f, GTParameter p)
        {
            if (!f.Parameter.ContainsKey(p.Name))
                f.Parameter.Add(p.Name, p);

            if (!this.OBS_parameter.Any(x => x.Name == p.Name))
            {
                GTListParameter newItem = new GTListParameter
                {
                    Name = p.Name,
                    Type = p.Type,
                    Description = p.Description
                };

                // Names containing "PTC_" and the TEMPERATURE parameter are greyed; Delete_Click
                // and DescriptionClick also treat them specially.
                if (newItem.Name.Contains("PTC_") || newItem.Name == "TEMPERATURE")
                    newItem.Color = "LightGray";

                this.OBS_parameter.Add(newItem);
            }
            else
            {
                var list_elements = this.OBS_parameter.Where(x => x.Name == p.Name).ElementAt(0);

                // The test is a substring check: with type "Real" already listed, a file with
                // "Integer" turns the entry into "Real, Integer", while another "Real" leaves it
                // unchanged.
                if (!list_elements.Type.Contains(p.Type))
                {
                    var temp = new StringBuilder(list_elements.Type);
                    temp.Append(", " + p.Type);
                    list_elements.Type = temp.ToString();
                }

                // Example: existing "'a'" and new "'b'" give "'a', 'b'". A null existing
                // description starts from "''", giving "'', 'b'"; an empty one starts from
                // nothing, giving ", 'b'".
                if (!string.IsNullOrEmpty(p.Description))
                {
                    if (string.IsNullOrEmpty(list_elements.Description) ||
                        !list_elements.Description.Contains(p.Description))
                    {
                        var tempDesc = new StringBuilder(list_elements.Description == null
                            ? "''"
                            : list_elements.Description);
                        tempDesc.Append(", " + p.Description);
                        list_elements.Description = tempDesc.ToString();
                        list_elements.Color = "Red";
                    }
                }
            }
        }

        /// <summary>
        /// Gives every loaded file every parameter of the merged list. Missing ones are created
        /// with the merged type and description, a null value and Red as the unset mark, so each
        /// column exists in each file and later lookups by name can find it.
        /// </summary>
        private void AddParamToAllFiles()
        {
            foreach (var f in this.mtl_files)
            {
                foreach (var p in this.OBS_parameter)
                {
                    if (!f.Parameter.ContainsKey(p.Name))
                    {
                        var newParameter = new GTParameter(p.Name)
                        {
                            Type = p.Type,
                            Description = p.Description
                        };
                        f.Parameter.Add(p.Name, newParameter);
                        newParameter.Unset = "Red";
                    }
                }
            }
        }

        /// <summary>
        /// Attaches to an appearance reference the texture references of the .dmt appearance with
        /// exactly the same name, and sets each texture's status through SetTextureStatus, which
        /// also marks the matching texture files used.
        /// </summary>
        private void AddTextureReferences(GTDmtReference dmtRef)
        {
            var refValue = dmtRef.Value;

            foreach (var x in this.DmtAppearanceList)
            {
                if (x.Name == refValue && x.DmtReferences.Any())
                {
                    foreach (var textureRef in x.DmtReferences)
                    {
                        dmtRef.TextureRefs.Add(textureRef);
                        this.SetTextureStatus(textureRef);
                    }
                }
            }

            // This double negation is true when any appearance has the reference's name, compared
            // without case. An existing appearance with no attached textures gets All; a name
            // missing from the list gets None.
            if (!this.DmtAppearanceList.All(x =>
                !string.Equals(x.Name, refValue, StringComparison.OrdinalIgnoreCase)))
            {
                if (!dmtRef.TextureRefs.Any())
                {
                    dmtRef.RefStatus = GTRefStatus.All;
                }
            }
            else
            {
                dmtRef.RefStatus = GTRefStatus.None;
            }
        }

        /// <summary>
        /// Shared by the add and the delete dialog, so it detaches the handlers of both and empties
        /// both delete lists.
        /// </summary>
        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, null));
            this.dialog.OK_Button.Click -= this.OK_Button_Click;
            this.dialog.Cancel_Button.Click -= this.Cancel_Button_Click;
            this.delDialog.OK_Button.Click -= this.Delete_OK_Click;
            this.delDialog.Cancel_Button.Click -= this.Cancel_Button_Click;

            this.delParameterList.Clear();
            this.deleteParameter.Clear();
        }

        /// <summary>
        /// Runs the three reference checks for every file that has references, after clearing the
        /// texture usage flags that the appearance check sets again.
        /// </summary>
        private void CheckAllRefs()
        {
            this.ResetTexturesUsed();

            foreach (var file in this.mtl_files.Where(x => x.MaterialReferences.Any()))
            {
                this.CheckAppearanceRef(file);
                this.CheckBendTableRef(file);
                this.CheckHatchRef(file);
            }
        }

        /// <summary>
        /// Rebuilds the texture links of each appearance reference: the list is cleared first so
        /// repeated checks do not add the same textures twice.
        /// </summary>
        private void CheckAppearanceRef(GTMtlFile f)
        {
            foreach (var materialRef in f.MaterialReferences.Where(x =>
                x.RefType == GTReferenceType.Appearance))
            {
                if (materialRef is GTDmtReference dmtRef)
                {
                    dmtRef.TextureRefs.Clear();
                    this.AddTextureReferences(dmtRef);
                }
            }
        }

        /// <summary>
        /// A bend-table reference gets Exists when BendTableList has an entry of the same name,
        /// compared without case, otherwise None.
        /// </summary>
        private void CheckBendTableRef(GTMtlFile f)
        {
            foreach (var materialRef in f.MaterialReferences.Where(x => x.RefType == GTReferenceType.BendTable))
            {
                var matRefValue = materialRef.Value;

                materialRef.RefStatus = this.BendTableList.Any(x =>
                    string.Equals(x.Name, matRefValue, StringComparison.OrdinalIgnoreCase))
                    ? GTRefStatus.Exists
                    : GTRefStatus.None;
            }
        }

        /// <summary>
        /// Validates entered text by the merged list's type for the column, not by the file's own
        /// type, so a merged entry like "Real, Integer" matches neither branch and the text is
        /// returned unchanged. Real values go through CheckReal; Integer text that does not parse
        /// shows a warning. Returns the text to store or the invalid sentinel.
        /// </summary>
        private string CheckEnteredValue(string pName, string enteredText, bool unset = false)
        {
            string value = enteredText;
            string[] e = enteredText.Split(' ');

            if (OBS_parameter.Any(x => x.Name == pName && x.Type == "Real"))
            {
                // An empty entry is accepted only when the caller says the parameter is still
                // unset; otherwise an empty Real reaches CheckReal and fails parsing.
                if (enteredText == "" & unset)
                    return value;

                value = this.CheckReal(pName, e);
            }
            else if (this.OBS_parameter.Any(x => x.Name == pName && x.Type == "Integer") &&
                     !int.TryParse(enteredText, out _))
            {
                // Reached only for text that is not a whole number: "12" skips this branch and is
                // returned as is, "12.5" is rejected here.
                if (enteredText == "" & unset)
                    return value;

                WeakReferenceMessenger.Default.Send(new GTAskUserMessage(
                    app.Resources[caution].ToString(),
                    app.Resources["MatBro_InvalidInteger"].ToString(),
                    MessageDialogStyle.Affirmative));
                value = invalid;
            }

            return value;
        }

        /// <summary>
        /// A hatch reference gets Exists when PatHatchList has a pattern of the same name, compared
        /// without case, otherwise None.
        /// </summary>
        private void CheckHatchRef(GTMtlFile f)
        {
            foreach (var materialRef in f.MaterialReferences.Where(x => x.RefType == GTReferenceType.Hatch))
            {
                var matRefValue = materialRef.Value;

                materialRef.RefStatus = PatHatchList.Any(x =>
                    string.Equals(x.Name, matRefValue, StringComparison.OrdinalIgnoreCase))
                    ? GTRefStatus.Exists
                    : GTRefStatus.None;
            }
        }

        /// <summary>
        /// Treats the first space-separated token as the number and the rest as the unit. Example
        /// for PTC_YOUNG_MODULUS: "210000 MPa" passes the unit check and yields "2.100000e+05 MPa".
        /// A wrong unit or an unparsable number shows a warning and returns invalid.
        /// </summary>
        private string CheckReal(string pName, string[] enteredValue)
        {
            string value;
            double d;
            StringBuilder enterUnit = new StringBuilder();

            // Tokens after the first are joined with single spaces, so multi-word units survive:
            // "1 lbm/(in sec^2)" gives " lbm/(in sec^2)", which CheckUnit trims before comparing.
            if (enteredValue.Length > 1)
            {
                for (int i = 1; i < enteredValue.Length; i++)
                {
                    enterUnit.Append(" " + enteredValue[i]);
                }
            }

            if (this.CheckUnit(enterUnit.ToString(), pName))
            {
                // The invariant culture makes "." the decimal point. Only a decimal point and an
                // exponent are allowed, so "1e-3" parses while "-5" and "1,000" are rejected.
                if (!double.TryParse(enteredValue[0], NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent,
                        NumberFormatInfo.InvariantInfo, out d))
                {
                    value = invalid;
                    WeakReferenceMessenger.Default.Send(new GTAskUserMessage(
                        app.Resources[caution].ToString(),
                        app.Resources["MatBro_InvalidReal"] + "\n" +
                        app.Resources["MatBro_RealExample"],
                        MessageDialogStyle.Affirmative));
                }
                else
                {
                    // The format gives six decimals and a signed exponent of at least two digits,
                    // for example 0.001 as "1.000000e-03". The comma replacement covers cultures
                    // that format the decimal point as a comma. Without a unit the result ends in
                    // a single space.
                    value = $"{d:0.000000e+00}".Replace(',', '.') + " " + enterUnit.ToString().Trim();
                }
            }
            else
            {
                value = invalid;
                WeakReferenceMessenger.Default.Send(new GTAskUserMessage(
                    app.Resources[caution].ToString(),
                    app.Resources["MatBro_InvalidUnit"].ToString(),
                    MessageDialogStyle.Affirmative));
            }

            return value;
        }

        /// <summary>
        /// Re-evaluates the status of each texture already attached to the file's appearance
        /// references against the current TextureFiles, which also marks found textures as used.
        /// </summary>
        private void CheckTextureRefs(GTMtlFile f)
        {
            var appRefs = f.MaterialReferences.Where(x => x.RefType == GTReferenceType.Appearance);

            foreach (var materialRef in appRefs)
            {
                if (materialRef is GTDmtReference dmtRef && dmtRef.TextureRefs.Any())
                {
                    foreach (var textureRef in dmtRef.TextureRefs)
                    {
                        this.SetTextureStatus(textureRef);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when no unit was given, when the parameter has no entry in the table, or
        /// when the trimmed unit is one of the allowed ones. Example: "g/cm^3" is accepted for
        /// PTC_MASS_DENSITY, "g/cc" is not; any unit passes for a parameter not listed. The table
        /// is rebuilt on every call.
        /// </summary>
        private bool CheckUnit(string text, string pName)
        {
            var unitDic = new Dictionary<string, List<string>>();

            var stressList = new List<string>
            {
                "dyne/cm^2",
                "GPa",
                "kPa",
                "ksi",
                "lbf/ft^2",
                "lbm/(in sec^2)",
                "MPa",
                "Pa",
                "psi"
            };

            var param = new List<string>();
            param.Add("PTC_YOUNG_MODULUS");
            param.Add("PTC_TENSILE_YIELD_STRESS");
            param.Add("PTC_TENSILE_ULTIMATE_STRESS");
            param.Add("PTC_STRESS_LIMIT_FOR_FATIGUE");
            param.Add("PTC_COMPR_ULTIMATE_STRESS");
            param.Add("STRESS_LIMIT_FOR_TENSION");
            param.Add("SHEAR_MODULUS");
            param.Add("STRESS_LIMIT_FOR_COMPRESSION");
            param.Add("STRESS_LIMIT_FOR_SHEAR");

            // The nine stress-like parameters share one list of pressure units.
            foreach (var p in param)
            {
                unitDic.Add(p, stressList);
            }

            unitDic.Add("PTC_MTRL_MECHANISMS_DAMPING", new List<string>
            {
                "sec/mm"
            });

            unitDic.Add("TEMPERATURE", new List<string>
            {
                "C",
                "F",
                "K"
            });

            unitDic.Add("PTC_THERMAL_CONDUCTIVITY", new List<string>
            {
                "erg/(cm sec C)",
                "in lbm/(sec^3 F)",
                "lbf /(sec F)",
                "mm kg /(sec^3 C)",
                "mW/(mm C)",
                "W/(m K)"
            });

            unitDic.Add("PTC_SPECIFIC_HEAT", new List<string>
            {
                "erg/(g C)",
                "ft^2/(sec^2 F)",
                "in^2/(sec^2 F)",
                "joule/(kg K)",
                "mJ/(tonne C)",
                "mm^2/(sec^2 C)"
            });

            unitDic.Add("PTC_THERMAL_EXPANSION_COEF", new List<string>
            {
                "/C",
                "/F",
                "/K"
            });

            unitDic.Add("PTC_MASS_DENSITY", new List<string>
            {
                "g/cm^3",
                "kg/mm^3",
                "kg/m^3",
                "lbf sec^2/in^4",
                "lbm/in^3",
                "slug/ft^3",
                "tonne/mm^3"
            });

            var checkUnit = true;

            // " " is also accepted because input with a trailing space, such as "5 ", yields a
            // unit of a single space.
            if (text != "" && text != " " && unitDic.ContainsKey(pName) && !unitDic[pName].Contains(text.Trim()))
            {
                checkUnit = false;
            }

            return checkUnit;
        }

        /// <summary>
        /// Closes the copy flyout and detaches both of its handlers without copying.
        /// </summary>
        private void CopyFile_Cancel_Click(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Send(
                new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, copyFileDialog));
            this.copyFileDialog.OK_Button.Click -= this.CopyFile_Ok_Click;
            this.copyFileDialog.Cancel_Button.Click -= this.CopyFile_Cancel_Click;
        }

        /// <summary>
        /// Validates the new name and copies the material unless a file of that name already
        /// exists. On a name that is too long, the flyout stays open with its handlers attached so
        /// the name can be corrected.
        /// </summary>
        private void CopyFile_Ok_Click(object sender, RoutedEventArgs e)
        {
            var enteredName = this.copyFileDialog.enteredName.Text;

            // The extension is added before the length check, so the limit of 35 counts ".mtl":
            // "STEEL_copy" becomes "STEEL_copy.mtl", 14 characters.
            if (!enteredName.EndsWith(".mtl"))
                enteredName += ".mtl";

            if (enteredName.Length > 35)
            {
                WeakReferenceMessenger.Default.Send(new GTAskUserMessage(
                    app.Resources["MatBro_CopyFile_Error_Title"].ToString(),
                    app.Resources["MatBro_CopyFile_Error_Length"].ToString(),
                    MessageDialogStyle.Affirmative));
                return;
            }

            var orgMtlFile = this.copyFileDialog.DataContext as GTMtlFile;

            // A source in a subfolder keeps its folder: for source "sub\\a.mtl" and entered
            // "b.mtl" the new name becomes "sub\\b.mtl".
            if (orgMtlFile.FileName.Contains("\\"))
            {
                var lio = orgMtlFile.FileName.LastIndexOf("\\");
                enteredName = orgMtlFile.FileName.Substring(0, lio + 1) + enteredName;
            }

            // CopyMaterial writes the name without spaces, so that is the name checked here.
            if (File.Exists(Path.Combine(OrdnerClickCommandText, enteredName.Replace(" ", ""))))
            {
                WeakReferenceMessenger.Default.Send(new GTAskUserMessage("MatBro_CopyFile_Error_Title",
                    "MatBro_CopyFile_ExistsAlready", null, new[]
                    {
                        enteredName, OrdnerClickCommandText, orgMtlFile.MaterialName
                    },
                    MessageDialogStyle.Affirmative));
            }
            else
            {
                this.CopyMaterial(enteredName, orgMtlFile);
            }
        }

        /// <summary>
        /// Writes a copy of the file's parameters under the new name into the main folder, reads it
        /// back so it appears like any loaded file, and reports success or failure. Either way the
        /// flyout is closed at the end.
        /// </summary>
        private void CopyMaterial(string enteredName, GTMtlFile f)
        {
            try
            {
                // Spaces are removed from the file name, and the material name is the file name
                // without ".mtl" and without any subfolder part, for example "sub\\b.mtl" gives
                // "b".
                enteredName = enteredName.Replace(" ", "");

                var newMaterialName = enteredName.Replace(".mtl", "");

                if (enteredName.Contains("\\"))
                    newMaterialName = newMaterialName.Substring(enteredName.LastIndexOf("\\") + 1);

                var newFile =
                    new GTMtlFile(enteredName, newMaterialName,
                        new FileInfo(Path.Combine(OrdnerClickCommandText, enteredName)))
                    {
                        // Each parameter is cloned so later edits in the copy do not reach the
                        // source file's parameters.
                        Parameter = f.Parameter.ToDictionary(entry => entry.Key,
                            entry => (GTParameter) entry.Value.Clone()),
                    };

                newFile.Serialize(OrdnerClickCommandText);
                // Reading the written file back replaces the in-memory parameters and references
                // with what was saved and adds the new file to mtl_files.
                this.ReadFile(Path.Combine(OrdnerClickCommandText, newFile.FileName), newFile);

                WeakReferenceMessenger.Default.Send(new GTAskUserMessage("MatBro_CopyFile_Success_Title",
                    "MatBro_CopyFile_Success_Message", null,
                    new[]
                    {
                        f.MaterialName, newFile.MaterialName, enteredName
                    },
                    MessageDialogStyle.Affirmative));

                // Asks the view to scroll the grid to the new file.
                WeakReferenceMessenger.Default.Send(new GTScrollDatagridMessage(newFile));
            }
            catch
            {
                WeakReferenceMessenger.Default.Send(new GTAskUserMessage("MatBro_CopyFile_Error_Title",
                    "MatBro_CopyFile_Failed", null,
                    new[]
                    {
                        f.MaterialName, enteredName
                    },
                    MessageDialogStyle.Affirmative));
            }

            WeakReferenceMessenger.Default.Send(
                new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, copyFileDialog));
            this.copyFileDialog.OK_Button.Click -= this.CopyFile_Ok_Click;
        }

        /// <summary>
        /// Callback of the create-for-all question. On confirmation, each file whose parameter for
        /// headerName has a null value gets an empty value through ForceSetValueWithChange and
        /// White instead of Red; filled values are left untouched.
        /// </summary>
        private void CreateParamForAll(MessageDialogResult obj)
        {
            if (obj != MessageDialogResult.Affirmative)
                return;

            foreach (GTMtlFile file in this.mtl_files)
            {
                if (file.Parameter.Values.Any(x => x.Name == this.headerName && x.Value == null))
                {
                    var par = file.Parameter.Values.Where(x => x.Name == this.headerName).ElementAt(0);
                    par.ForceSetValueWithChange("");
                    par.Unset = "White";
                }
            }
        }

        /// <summary>
        /// A pattern counts as used when any material reference, of whatever type, has its name,
        /// compared without case.
        /// </summary>
        private GTCrossHatch CreatePatHatchObject(string line, string fileName)
        {
            var hatch = new GTCrossHatch(line, fileName);
            hatch.IsUsed = this.mtl_files.Any(x =>
                x.MaterialReferences.Any(y => string.Equals(y.Value, hatch.Name, StringComparison.OrdinalIgnoreCase)));

            return hatch;
        }

        /// <summary>
        /// Fills the delete list with the merged-list names not yet chosen, leaving out names
        /// containing "PTC_" unless they also contain "APPEARANCE", and TEMPERATURE.
        /// </summary>
        private void Delete_Click()
        {
            WeakReferenceMessenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true, this.delDialog));
            this.delDialog.Cancel_Button.Click += this.Cancel_Button_Click;
            this.delDialog.OK_Button.Click += this.Delete_OK_Click;
            this.delDialog.lbParameter.Items.Clear();

            foreach (GTListParameter l in this.OBS_parameter)
            {
                if (!this.delParameterList.Contains(l.Name))
                {
                    // The && binds first: PTC_DEFAULT_APPEARANCE and PTC_APPEARANCE_ names stay
                    // deletable, other PTC_ names and TEMPERATURE are hidden.
                    if (l.Name.Contains("PTC_") && !l.Name.Contains("APPEARANCE") ||
                        l.Name == "TEMPERATURE")
                        continue;

                    var item = new ListBoxItem {Content = l.Name};
                    this.delDialog.lbParameter.Items.Add(item);
                }
            }

            // Sorting by the items' Content shows the names alphabetically.
            this.delDialog.lbParameter.Items.SortDescriptions.Add(new SortDescription("Content",
                ListSortDirection.Ascending));
            this.delDialog.lbParameter.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Turns the list-box selection into merged-list entries and asks for confirmation, showing
        /// the names one per line. With nothing selected, the flyout closes without asking.
        /// </summary>
        private void Delete_OK_Click(object sender, RoutedEventArgs e)
        {
            var params_name = "";
            this.delParameterList.Clear();

            foreach (ListBoxItem item in this.delDialog.lbParameter.SelectedItems)
            {
                this.delParameterList.Add(item.Content.ToString());
            }

            this.deleteParameter.Clear();

            foreach (var pa in this.delParameterList)
            {
                params_name += pa + "\n";

                foreach (GTListParameter del in this.OBS_parameter.Where(x => x.Name == pa))
                {
                    this.deleteParameter.Add(del);
                }
            }

            params_name = params_name.Trim();

            // The question's answer is handled by DeleteParameter, which uses deleteParameter
            // filled above.
            if (this.deleteParameter.Count > 0)
            {
                WeakReferenceMessenger.Default.Send(new GTAskUserMessage(
                    app.Resources["MatBro_Delete"].ToString(),
                    params_name, MessageDialogStyle.AffirmativeAndNegative,
                    DeleteParameter));
            }
            else
            {
                this.delParameterList.Clear();
                this.delDialog.OK_Button.Click -= this.Delete_OK_Click;
                this.deleteParameter.Clear();
                WeakReferenceMessenger.Default.Send(
                    new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, null));
            }
        }

        /// <summary>
        /// On confirmation, removes each chosen column from the merged list and from every file. A
        /// file counts as changed only when the removed parameter had a value, so deleting an unset
        /// column does not mark files for saving.
        /// </summary>
        private void DeleteParameter(MessageDialogResult obj)
        {
            if (obj == MessageDialogResult.Affirmative)
            {
                foreach (var p in this.deleteParameter)
                {
                    if (this.OBS_parameter.Any(x => x.Name == p.Name))
                    {
                        this.OBS_parameter.Remove(p);

                        foreach (GTMtlFile f in this.mtl_files)
                        {
                            if (f.Parameter.ContainsKey(p.Name))
                            {
                                if (f.Parameter[p.Name].Value != null)
                                    f.Changed = true;
                                f.Parameter.Remove(p.Name);
                            }
                        }
                    }
                }
            }

            // Cleanup runs for both answers, so a declined delete also closes the flyout and
            // forgets the selection.
            this.delParameterList.Clear();
            this.delDialog.OK_Button.Click -= this.Delete_OK_Click;
            this.deleteParameter.Clear();
            WeakReferenceMessenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, null));
        }

        /// <summary>
        /// Applies one description to a column in every file and in the merged list, and turns the
        /// merged entry White to show the conflict is resolved.
        /// </summary>
        private void Description_OK_Button_Click(object sender, RoutedEventArgs e)
        {
            var desc = this.descriptionDialog.TypBox.Text;

            // Any single quotes inside are removed and the text is wrapped in new ones; blank
            // input clears the description.
            if (!string.IsNullOrWhiteSpace(desc.Trim()))
                desc = "'" + desc.Replace("'", "") + "'";
            else
                desc = "";


            foreach (var file in this.mtl_files)
            {
                // Files are compared with the raw text, not the quoted result: choosing "'steel'"
                // from the list skips files that already hold "'steel'", while typing "steel"
                // rewrites them with the same "'steel'" and marks them changed.
                if (file.Parameter.Values.Any(x => x.Name == this.paramD.Name &&
                                                   x.Description != this.descriptionDialog.TypBox.Text))
                {
                    file.Parameter.Values
                        .Where(x => x.Name == this.paramD.Name).ElementAt(0).Description = desc;
                    file.Changed = true;
                }
            }

            var t = this.OBS_parameter.Where(x => x.Name == this.paramD.Name).ElementAt(0);
            t.Description = desc;
            t.Color = "White";

            WeakReferenceMessenger.Default.Send(
                new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, this.descriptionDialog));
            this.descriptionDialog.OK_Button.Click -= this.Description_OK_Button_Click;
        }

        /// <summary>
        /// Reads every .mtl file in the folder, at the depth given by option, that is not loaded
        /// yet, and collects .mat files. After the scan it reapplies saved column selections, fills
        /// missing parameters in all files, moves matching .mat files aside and checks all
        /// references. The steps after the scan also run when the scan fails.
        /// </summary>
        private void GetAllFiles(string path)
        {
            if (path == null)
                return;

            var matFiles = new List<FileInfo>();

            var root = new DirectoryInfo(path);

            try
            {
                foreach (var file in root.GetFiles("*.*", option))
                {
                    // The file name kept is the path relative to the folder, for example
                    // "sub\\a.mtl" for a file in subfolder "sub".
                    var name = file.FullName.Replace(path + "\\", "").Trim();
                    var f = new GTMtlFile(name, file);

                    try
                    {
                        // Files already loaded by this name are skipped, which lets
                        // SubFolder_Checked call this without clearing the list and add only the
                        // subfolder files. Extensions are compared case-sensitively.
                        if (!this.mtl_files.Any(x => x.FileName == name) && file.Extension == ".mtl")
                            this.ReadFile(file.FullName, f);

                        if (file.Extension == ".mat" && !matFiles.Contains(file))
                            matFiles.Add(file);
                    }
                    catch (Exception ex)
                    {
                        // A file that fails to read is reported by its exception message and the
                        // scan continues with the next file.
                        WeakReferenceMessenger.Default.Send(new GTAskUserMessage(
                            app.Resources["MatBro_FailureRead"].ToString(),
                            ex.Message, MessageDialogStyle.Affirmative));
                        f.Status = GTMtlFile.FileStatus.FAILURE_WHILE_READ;
                    }
                }
            }
            catch (Exception e)
            {
                WeakReferenceMessenger.Default.Send(new GTAskUserMessage(
                    app.Resources["MatBro_Failure"].ToString(),
                    e.Message, MessageDialogStyle.Affirmative));
            }

            // Parameters must all be merged before AddParamToAllFiles runs, and references can
            // only be checked once every file is parsed, so these steps follow the whole scan.
            this.LoadSavedParameter();
            this.AddParamToAllFiles();
            this.MoveMatFiles(matFiles);
            this.CheckAllRefs();
        }

        /// <summary>
        /// Rebuilds the pattern list from the hatch folder: first an empty entry, then each pattern
        /// found in top-level .pat files, then one entry per distinct .xch file name.
        /// </summary>
        private void GetPatHatchList()
        {
            this.PatHatchList.Clear();
            this.PatHatchList.Add(new GTCrossHatch("", ""));

            if (!string.IsNullOrWhiteSpace(this.CrossHatchDir) &&
                Directory.Exists(this.CrossHatchDir))
            {
                var allPatFilePath = Directory.GetFiles(this.CrossHatchDir, "*.pat",
                    SearchOption.TopDirectoryOnly);

                foreach (var patFile in allPatFilePath)
                {
                    this.ReadPatFile(patFile);
                }

                var xchFiles = Directory.GetFiles(this.CrossHatchDir, "*.xch.*",
                    SearchOption.TopDirectoryOnly);

                // Files "steel.xch.1" and "steel.xch.2" both give "steel.xch", so Distinct keeps
                // one; the entry is then created with name "steel" and file name "steel.xch".
                var xchFileNames = xchFiles.Select(Path.GetFileNameWithoutExtension).Distinct();

                foreach (var fileName in xchFileNames)
                {
                    this.PatHatchList.Add(
                        this.CreatePatHatchObject(Path.GetFileNameWithoutExtension(fileName),
                            Path.GetFileName(fileName)));
                }
            }
        }

        /// <summary>
        /// Returns each file whose parameter for headerName has a value; null values are left out,
        /// so files with an unset source are not split.
        /// </summary>
        private List<GTMtlFile> GetSplitFiles(char[] splitOn)
        {
            List<GTMtlFile> files = new List<GTMtlFile>();

            foreach (GTMtlFile file in this.mtl_files)
            {
                // The same test runs once per separator character, and the Contains check keeps
                // each file in the list once.
                for (int j = 0; j < splitOn.Length; j++)
                {
                    if (!files.Contains(file) && file.Parameter.Values.Any(x =>
                        x.Name == this.headerName && x.Value != null))
                        files.Add(file);
                }
            }

            return files;
        }

        /// <summary>
        /// Closes the if-then flyout and detaches both of its handlers without changing values.
        /// </summary>
        private void IfThen_Cancel_Click(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false,
                this.ifThenDialog));

            this.ifThenDialog.OK_Button.Click -= this.IfThen_OK_Click;
            this.ifThenDialog.Cancel_Button.Click -= this.IfThen_Cancel_Click;
        }

        /// <summary>
        /// The replacement text is validated like a typed value, but without the unset exception.
        /// Every file whose value contains the "if" text gets all occurrences of it replaced. Values
        /// that are null are skipped, and an empty "if" text replaces nothing.
        /// </summary>
        private void IfThen_OK_Click(object sender, RoutedEventArgs e)
        {
            // The dialog's name field was filled with headerName when it opened, so the column
            // type drives validation here. Example for a string column: value "Steel blank", if
            // "blank", then "x" gives "Steel x".
            var event_value = CheckEnteredValue(this.ifThenDialog.pName.Text,
                this.ifThenDialog.enteredThen.Text);

            // On invalid input CheckEnteredValue has already shown a warning, and the flyout stays
            // open with its handlers attached so the text can be corrected.
            if (event_value != invalid)
            {
                foreach (GTMtlFile file in this.mtl_files)
                {
                    if (this.ifThenDialog.enteredIf.Text != "" && file.Parameter.Values.Any(x => x.Name == this.headerName && x.Value != null && x.Value.Contains(
                        this.ifThenDialog.enteredIf.Text)))
                    {
                        file.Parameter.Values.Where(x => x.Name == this.headerName).ElementAt(0).Value =
                            file.Parameter.Values.Where(x => x.Name == this.headerName).ElementAt(0).Value.Replace(
                                this.ifThenDialog.enteredIf.Text, event_value);
                    }
                }

                WeakReferenceMessenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false,
                    this.ifThenDialog));

                this.ifThenDialog.OK_Button.Click -= this.IfThen_OK_Click;
            }
        }

        /// <summary>
        /// Moves the clicked parameter from the pick list into the target list, records its name
        /// once and hides the pick list. The handler detaches itself, so each press of plus allows
        /// one pick.
        /// </summary>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = (ListBoxItem) this.splitDialog.lbParameter.SelectedItem;
            var newItem = new ListViewItem();
            newItem.Content = item.Content;
            this.splitDialog.parameterList.Items.Add(newItem);
            this.splitDialog.lbParameter.Visibility = Visibility.Hidden;

            if (!this.splitParameterList.Contains(item.Content.ToString()))
                this.splitParameterList.Add(item.Content.ToString());

            this.splitDialog.lbParameter.SelectionChanged -= this.ListBox_SelectionChanged;
        }

        /// <summary>
        /// Reapplies saved column selections by name: each saved parameter present in the merged
        /// list is selected and numbered from 2 upwards in saved order. Names no longer present
        /// make ElementAt throw, and those are skipped by the empty catch.
        /// </summary>
        private void LoadSavedParameter()
        {
            int z = 2;

            if (Settings.Default.ParameterSetting != null)
            {
                foreach (GTListParameter param in Settings.Default.ParameterSetting)
                {
                    try
                    {
                        var param_obs = this.OBS_parameter.Where(x => x.Name == param.Name).ElementAt(0);
                        param_obs.Selected = true;
                        param_obs.Index = z++;
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Moves each .mat file whose lower-case base name occurs in the name of a loaded .mtl file
        /// into an "old" subfolder next to it, renamed to "._mat". Example: STEEL.mat with
        /// steel.mtl loaded goes to "old\\STEEL._mat". A file already at the target path keeps the
        /// .mat file where it is.
        /// </summary>
        private void MoveMatFiles(List<FileInfo> matFiles)
        {
            foreach (FileInfo fInf in matFiles)
            {
                string fileName = fInf.Name.Replace(fInf.Extension, "").ToLower();
                // Removing the file name from the full path leaves the directory with its trailing
                // separator.
                string path = fInf.FullName.Replace(fInf.Name, "");

                if (this.mtl_files.Any(x => x.FileName.ToLower().Contains(fileName)))
                {
                    // CreateDirectory also returns the folder when it already exists, so repeated
                    // loads reuse it.
                    DirectoryInfo folderInf = Directory.CreateDirectory(Path.Combine(path, "old"));
                    var matFilePath = Path.Combine(path, "old", fInf.Name.Replace(".mat", "._mat"));

                    if (!folderInf.GetFiles().Any(x => x.FullName == matFilePath))
                        fInf.MoveTo(matFilePath);
                }
            }
        }

        /// <summary>
        /// Adds a new column to the merged list and to every file after checking the name. Empty
        /// name or type shows a warning and keeps the flyout open. A taken name is reported, and
        /// then the fields are cleared and the flyout closes as after success.
        /// </summary>
        private void OK_Button_Click(object sender, RoutedEventArgs e)
        {
            if (this.dialog.pName.Text != "" && this.dialog.TypBox.Text != "")
            {
                // The name must start with a letter or one of ´, §, € or °, followed by letters,
                // digits, underscores and those signs, at most 31 characters: "Density2" passes,
                // "2Density" and "my-name" do not.
                var regex = new Regex("^[´§€°a-zA-Z\\p{L}\\p{M}]+[a-zA-Z0-9´§°€_\\p{L}\\p{M}]*$");

                if (!regex.IsMatch(dialog.pName.Text) ||
                    dialog.pName.Text.Length > 31)
                {
                    WeakReferenceMessenger.Default.Send(new GTAskUserMessage(
                        app.Resources["Global_Error"].ToString(),
                        app.Resources["MatBro_InvalidParameter_InvalidName"].ToString(),
                        MessageDialogStyle.Affirmative));
                    return;
                }

                // The type is read from the selected item rather than the box text.
                object item = this.dialog.TypBox.SelectionBoxItem;
                var type_name = item.ToString();
                // The check above runs on the typed text and the stored name is upper case, so
                // "density" becomes "DENSITY"; the duplicate test below also uses the upper-case
                // name.
                string param_name = this.dialog.pName.Text.ToUpper();
                var desc = "";

                // The description is wrapped in single quotes as typed; unlike the description
                // dialog, quotes inside are not removed.
                if (!string.IsNullOrWhiteSpace(this.dialog.pDescription.Text))
                    desc = "'" + this.dialog.pDescription.Text + "'";

                var newItem = new GTListParameter
                {
                    Name = param_name,
                    Type = type_name,
                    Description = desc
                };

                if (!this.OBS_parameter.Any(x => x.Name == param_name))
                {
                    this.OBS_parameter.Add(newItem);
                    newItem.Selected = true;

                    foreach (GTMtlFile f in this.mtl_files)
                    {
                        var newParameter = new GTParameter(param_name)
                        {
                            Type = type_name
                        };

                        if (!string.IsNullOrWhiteSpace(desc))
                            newParameter.Description = desc;

                        f.Parameter.Add(param_name, newParameter);
                        // The new parameter has no value and is marked Red as unset in every file,
                        // and the column is selected so it shows at once.
                        newParameter.Unset = "Red";
                    }
                }
                else
                {
                    WeakReferenceMessenger.Default.Send(new GTAskUserMessage(
                        app.Resources[caution].ToString(),
                        app.Resources["MatBro_ParameterExist1"]?.ToString() + param_name +
                        app.Resources["MatBro_ParameterExist2"]?.ToString(),
                        MessageDialogStyle.Affirmative));
                }

                this.dialog.pName.Text = "";
                this.dialog.TypBox.Text = "";
                this.dialog.pDescription.Text = "";
                WeakReferenceMessenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, null));
                this.dialog.OK_Button.Click -= this.OK_Button_Click;
                this.dialog.Cancel_Button.Click -= this.Cancel_Button_Click;
            }
            else
            {
                WeakReferenceMessenger.Default.Send(new GTAskUserMessage(
                    app.Resources["MatBro_InvalidParameter"].ToString(),
                    app.Resources["MatBro_InvalidParameter_Message"].ToString(),
                    MessageDialogStyle.Affirmative));
            }
        }

        /// <summary>
        /// Parses one .mtl file into f and adds f to mtl_files. Each {...} block is one parameter;
        /// the modification stamps are skipped, and parameters that point to bend tables, hatches
        /// or appearances also become material references. The material name is taken from the
        /// "Name" line.
        /// </summary>
        private void ReadFile(string filePath, GTMtlFile f)
        {
            // References are cleared because a file read again, as after saving, would otherwise
            // keep its old references next to the new ones.
            f.MaterialReferences.Clear();

            using (var stream = new StreamReader(filePath, Encoding.Default))
            {
                // Matches the text between a "{" and the next "}", with no "{" inside it, so each
                // match is the content of one block.
                var regex = new Regex(@"(?<={)[^{]*?(?=})",
                    RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);

                var parameterInformation = stream.ReadToEnd();

                // The listed two-character sequences are replaced with the single umlaut and ß
                // characters before any matching, so names, values and descriptions all carry the
                // single characters.
                parameterInformation = parameterInformation
                    .Replace("Ã¤", "ä")
                    .Replace("Ã¼", "ü")
                    .Replace("Ã¶", "ö")
                    .Replace("ÃŸ", "ß");

                parameterInformation = parameterInformation
                    .Replace("Ã„", "Ä")
                    .Replace("Ãœ", "Ü")
                    .Replace("Ã–", "Ö");

                var param = regex.Match(parameterInformation);

                while (param.Success)
                {
                    var symbol = new[]
                    {
                        '\''
                    };

                    var gtParameter = new GTParameter();
                    this.SplitParameterInformation(param.Value, gtParameter);

                    // For string parameters the surrounding single quotes are stripped, so
                    // "'Steel'" is held as "Steel".
                    if (gtParameter.Type == "String")
                        gtParameter.SetValueWithoutChange(gtParameter.Value.Trim(symbol));

                    // Modification stamps are neither added to the file nor to the merged list, so
                    // they never appear as columns.
                    if (gtParameter.Name == "MAT_MODIFIED_ON" || gtParameter.Name == "MAT_MODIFIED_BY")
                    {
                        param = param.NextMatch();
                        continue;
                    }

                    this.AddParameterToList(f, gtParameter);

                    // Only non-empty values create references: bend tables and hatches as plain
                    // references, the default appearance as an appearance reference that can carry
                    // textures.
                    switch (gtParameter.Name)
                    {
                        case "PTC_BEND_TABLE":

                            if (gtParameter.Value != string.Empty)
                                f.MaterialReferences.Add(new GTReference(gtParameter.Name, gtParameter.Value,
                                    GTReferenceType.BendTable));
                            break;

                        case "PTC_XHATCH_FILE":

                            if (gtParameter.Value != string.Empty)
                                f.MaterialReferences.Add(new GTReference(gtParameter.Name, gtParameter.Value,
                                    GTReferenceType.Hatch));
                            break;

                        case "PTC_DEFAULT_APPEARANCE":

                            if (gtParameter.Value != string.Empty)
                                f.MaterialReferences.Add(new GTDmtReference(gtParameter.Name, gtParameter.Value,
                                    GTReferenceType.Appearance));
                            break;
                    }

                    // Every parameter whose name starts with PTC_APPEARANCE_ is an appearance
                    // reference as well.
                    if (gtParameter.Name.StartsWith("PTC_APPEARANCE_") && gtParameter.Value != string.Empty)
                    {
                        f.MaterialReferences.Add(new GTDmtReference(gtParameter.Name, gtParameter.Value,
                            GTReferenceType.Appearance));
                    }

                    param = param.NextMatch();
                }

                // Takes the rest of a line that starts with "Name" followed by any three
                // characters: "Name = STEEL" gives "STEEL".
                var regex2 = new Regex("(?<=^Name...).*", RegexOptions.Multiline);
                var matchName = regex2.Match(parameterInformation);
                f.MaterialName = matchName.Value.Trim();

                this.mtl_files.Add(f);
            }
        }

        /// <summary>
        /// Splits the .dmt file into appearance blocks: each line containing "material name" starts
        /// a new block, lines before the first one are skipped, and every block becomes a
        /// GTDmtAppearance marked used when any material reference has its name, compared without
        /// case.
        /// </summary>
        private void ReadGlobalDmt()
        {
            this.DmtAppearanceList.Clear();
            this.DmtAppearanceList
                .Add(new GTDmtAppearance()); // add empty element (for reset of appearance column)

            if (!string.IsNullOrWhiteSpace(this.GlobalDmtPath) && File.Exists(this.GlobalDmtPath))
            {
                var foundFirstStart = false;
                var tempList = new List<string>();

                var linesOfDmt = File.ReadAllLines(this.GlobalDmtPath).SkipWhile(x => !x.Contains("material name"));

                foreach (var line in linesOfDmt)
                {
                    // Example: lines [header, "material name A", x, "material name B", y] give
                    // blocks [A, x] and [B, y]; the first block is added when the B line arrives,
                    // the last one after the loop.
                    if (foundFirstStart && !line.Contains("material name"))
                    {
                        tempList.Add(line);
                        continue;
                    }

                    // The first start line has no finished block before it, so only later start
                    // lines turn the collected lines into an appearance.
                    if (foundFirstStart && tempList.Any())
                    {
                        // New Appearance is there -> Send to DmtAppearanceList and set IsUsed
                        var appearance = new GTDmtAppearance(tempList);
                        appearance.IsUsed = this.mtl_files.Any(mtlFile => mtlFile.MaterialReferences.Any(x =>
                            string.Equals(x.Value, appearance.Name, StringComparison.OrdinalIgnoreCase)));

                        this.DmtAppearanceList.Add(appearance);
                    }

                    tempList.Clear();
                    tempList.Add(line);
                    foundFirstStart = true;
                }

                // Without any start line the loop never runs and no block is left, so only the
                // empty entry remains.
                if (!tempList.Any())
                    return;

                var dmtApp = new GTDmtAppearance(tempList);
                dmtApp.IsUsed = this.mtl_files.Any(mtlFile =>
                    mtlFile.MaterialReferences.Any(x =>
                        string.Equals(x.Value, dmtApp.Name, StringComparison.OrdinalIgnoreCase)));

                this.DmtAppearanceList.Add(dmtApp);
            }
        }

        /// <summary>
        /// Lists the texture files found anywhere below the texture folder by file name only;
        /// unlike the other reference lists it has no empty first entry.
        /// </summary>
        private void ReadGraphicsLibDir()
        {
            this.TextureFiles.Clear();

            if (!string.IsNullOrWhiteSpace(this.GraphicsLibDir) && Directory.Exists(this.GraphicsLibDir))
            {
                var texturesDir = Path.Combine(this.GraphicsLibDir, "textures");

                if (!Directory.Exists(texturesDir))
                    texturesDir = this.GraphicsLibDir;

                var textureFiles = Directory.GetFiles(texturesDir, "*.*",
                    SearchOption.AllDirectories);

                // Files with the same name in different subfolders give separate entries, and
                // SetTextureStatus marks all of them used.
                foreach (var textureRef in textureFiles.Select(x => new GTSimpleMatRef(Path.GetFileName(x))))
                {
                    this.TextureFiles.Add(textureRef);
                }
            }
        }

        /// <summary>
        /// Each line starting with "*" starts a pattern and becomes one entry, recorded with the
        /// .pat file's name.
        /// </summary>
        private void ReadPatFile(string patFile)
        {
            var lines = File.ReadAllLines(patFile);

            foreach (var line in lines)
            {
                if (line.StartsWith("*"))
                {
                    this.PatHatchList.Add(this.CreatePatHatchObject(line, Path.GetFileName(patFile)));
                }
            }
        }

        /// <summary>
        /// Rebuilds the bend-table list with an empty first entry and one entry per .bnd file name
        /// without extension, marked used when a bend-table reference has that name, compared
        /// without case.
        /// </summary>
        private void ReadSheetMetDir()
        {
            this.BendTableList.Clear();
            this.BendTableList.Add(new GTSimpleMatRef(""));

            if (!string.IsNullOrWhiteSpace(this.SheetMetDir) && Directory.Exists(this.SheetMetDir))
            {
                var bndFiles = Directory.GetFiles(this.SheetMetDir, "*.bnd",
                    SearchOption.TopDirectoryOnly);

                foreach (var fileName in bndFiles.Select(Path.GetFileNameWithoutExtension))
                {
                    var isUsed = false;

                    if (this.mtl_files.Any(x => x.MaterialReferences.Any(y =>
                        y.RefType == GTReferenceType.BendTable &&
                        string.Equals(y.Value, fileName, StringComparison.OrdinalIgnoreCase))))
                    {
                        isUsed = true;
                    }

                    this.BendTableList.Add(new GTSimpleMatRef(fileName, isUsed));
                }
            }
        }

        /// <summary>
        /// Asks before reloading because unsaved edits are lost; the answer goes to ReloadFiles.
        /// </summary>
        private void Reload_Click()
        {
            WeakReferenceMessenger.Default.Send(new GTAskUserMessage(app.Resources[caution].ToString(),
                app.Resources["MatBro_Reload_Message"].ToString(), MessageDialogStyle.AffirmativeAndNegative,
                this.ReloadFiles));
        }

        /// <summary>
        /// On confirmation reads the whole folder again from disk.
        /// </summary>
        private void ReloadFiles(MessageDialogResult obj)
        {
            if (obj == MessageDialogResult.Affirmative)
            {
                // The column selection is saved before the merged list is cleared, because
                // GetAllFiles restores it from the settings through LoadSavedParameter.
                this.SaveSavedParameter();
                this.mtl_files.Clear();
                this.OBS_parameter.Clear();
                this.GetAllFiles(this.OrdnerClickCommandText);
            }
        }

        /// <summary>
        /// Clears the used flag of every texture, so only textures reached by the next reference
        /// check are marked.
        /// </summary>
        private void ResetTexturesUsed()
        {
            foreach (var textureList in this.TextureFiles.Where(x => x.IsUsed))
            {
                textureList.IsUsed = false;
            }
        }

        /// <summary>
        /// Collects each file with a changed parameter or a changed flag and lists their names in a
        /// confirmation dialog; SaveChanges handles the answer. Without changes it only reports
        /// that there is nothing to save.
        /// </summary>
        private void Save_Click()
        {
            var changedFilesList = new StringBuilder();

            foreach (GTMtlFile f in this.mtl_files)
            {
                if (f.Parameter.Values.Any(x => x.Changed) || f.Changed)
                {
                    this.changedFiles.Add(f);
                    changedFilesList.AppendLine(f.FileName);
                }
            }

            if (this.changedFiles.Any())
            {
                WeakReferenceMessenger.Default.Send(new GTAskUserMessage(app.Resources["MatBro_SaveChanges"].ToString(),
                    changedFilesList.ToString(),
                    MessageDialogStyle.AffirmativeAndNegative, this.SaveChanges));
            }
            else
            {
                WeakReferenceMessenger.Default.Send(new GTAskUserMessage(
                    app.Resources["MatBro_SaveNoChanges_Title"].ToString(),
                    app.Resources["MatBro_SaveNoChanges"].ToString(), MessageDialogStyle.Affirmative));
            }
        }

        /// <summary>
        /// On confirmation writes each collected file, reads it back in place, then reloads the
        /// folder. The list is emptied for both answers so the next save collects afresh.
        /// </summary>
        private void SaveChanges(MessageDialogResult obj)
        {
            if (obj == MessageDialogResult.Affirmative)
            {
                foreach (var file in this.changedFiles)
                {
                    file.Serialize(this.OrdnerClickCommandText);
                    // Parameters are cleared and the file removed before reading, because ReadFile
                    // adds parameters into the existing dictionary without replacing names already
                    // there, and adds the file to mtl_files again.
                    file.Parameter.Clear();
                    this.mtl_files.Remove(file);
                    this.ReadFile(Path.Combine(this.OrdnerClickCommandText, file.FileName), file);
                }
            }

            this.changedFiles.Clear();
            this.ReloadFiles(obj);
        }

        /// <summary>
        /// Sets the chosen type on the parameter stored by SelectType and marks it no longer unset.
        /// An empty choice shows a warning and keeps the flyout open.
        /// </summary>
        private void Select_OK_Button_Click(object sender, RoutedEventArgs e)
        {
            if (this.selectPDialog.TypBox.Text != "")
            {
                multiTypeP.Type = this.selectPDialog.TypBox.Text;
                multiTypeP.Unset = "White";
                WeakReferenceMessenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false,
                    this.selectPDialog));
                this.selectPDialog.OK_Button.Click -= this.Select_OK_Button_Click;
            }
            else
            {
                WeakReferenceMessenger.Default.Send(new GTAskUserMessage(
                    app.Resources[caution].ToString(),
                    app.Resources["MatBro_SelectType"].ToString(),
                    MessageDialogStyle.Affirmative));
            }
        }

        /// <summary>
        /// Opens a folder picker starting at the current hatch folder; only OK assigns the new
        /// folder, whose setter reloads the list.
        /// </summary>
        private void SelectCrosshatchDir()
        {
            var dialog = new Win.FolderBrowserDialog();

            if (CrossHatchDir != "")
                dialog.SelectedPath = CrossHatchDir;

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                CrossHatchDir = dialog.SelectedPath;
        }

        /// <summary>
        /// Lets the user pick one .dmt file, starting in the folder of the current one; cancel
        /// keeps the current path.
        /// </summary>
        private void SelectGlobalDmt()
        {
            var openDmtFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                DefaultExt = ".dmt",
                Filter = "DMT-File (*.dmt)|*.dmt",
                Multiselect = false
            };

            var dirOfDmt = this.GlobalDmtPath != "" ? Path.GetDirectoryName(this.GlobalDmtPath) : "";

            // GetDirectoryName returns null for a root path and for a null path, and then no
            // initial folder is set.
            if (dirOfDmt != null)
                openDmtFileDialog.InitialDirectory = dirOfDmt;

            if (openDmtFileDialog.ShowDialog() != true)
                return;

            GlobalDmtPath = openDmtFileDialog.FileName;
        }

        /// <summary>
        /// Folder picker for the graphics library; only OK assigns the folder, which re-reads the
        /// textures.
        /// </summary>
        private void SelectGraphicsLib()
        {
            var dialog = new Win.FolderBrowserDialog();

            if (GraphicsLibDir != "")
                dialog.SelectedPath = GraphicsLibDir;

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                GraphicsLibDir = dialog.SelectedPath;
        }

        /// <summary>
        /// Folder picker for the bend tables; only OK assigns the folder, which re-reads the list.
        /// </summary>
        private void SelectSheetMetDir()
        {
            var dialog = new Win.FolderBrowserDialog();

            if (SheetMetDir != "")
                dialog.SelectedPath = SheetMetDir;

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                SheetMetDir = dialog.SelectedPath;
        }

        /// <summary>
        /// Closes the set-value flyout and detaches both of its handlers without changing values.
        /// </summary>
        private void Set_Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, this.setPValue));
            this.setPValue.OK_Button.Click -= this.Set_OK_Button_Click;
            this.setPValue.Cancel_Button.Click -= this.Set_Cancel_Button_Click;
        }

        /// <summary>
        /// Writes one validated value into the column of every file. Files whose parameter has no
        /// value are skipped, so unset cells stay unset. Invalid input keeps the flyout open.
        /// </summary>
        private void Set_OK_Button_Click(object sender, RoutedEventArgs e)
        {
            var newValue = CheckEnteredValue(this.setPValue.pName.Text, this.setPValue.enteredValue.Text);

            if (newValue != invalid)
            {
                foreach (var file in this.mtl_files)
                {
                    if (file.Parameter.Values.Any(x => x.Name == this.headerName && x.Value != null))
                    {
                        var par = file.Parameter.Values.Where(x => x.Name == this.headerName)
                            .ElementAt(0);
                        par.Value = newValue;
                    }
                }

                WeakReferenceMessenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false,
                    this.setPValue));
                this.setPValue.OK_Button.Click -= this.Set_OK_Button_Click;
            }
        }

        /// <summary>
        /// Stores the result of CheckValue. A rejected entry puts back the value of the parameter
        /// CheckValue found; an accepted one is stored in its normalized form when the parameter's
        /// value differs from the typed text, and any non-empty text clears the unset mark.
        /// </summary>
        private void SetCheckedValue(string text, string check, GTParameter p)
        {
            if (check == invalid)
            {
                p.Value = multiTypeP.Value;
                return;
            }

            if (p.Value != text)
                p.Value = check;

            if (text != "")
                p.Unset = "White";
        }

        /// <summary>
        /// Sets a texture reference to All when a texture file of that name exists, compared
        /// without case, and marks each such file used; otherwise sets None.
        /// </summary>
        private void SetTextureStatus(GTReference textureRef)
        {
            var refName = this.TextureFiles?.Where(x =>
                string.Equals(x.Name, textureRef.Value, StringComparison.OrdinalIgnoreCase)).ToList();

            if (refName == null || !refName.Any())
            {
                textureRef.RefStatus = GTRefStatus.None;
                return;
            }

            textureRef.RefStatus = GTRefStatus.All;

            foreach (var tex in refName)
            {
                tex.IsUsed = true;
            }
        }

        /// <summary>
        /// Returns true only when the main folder exists and the given path exists as a folder, or
        /// as a file when isFile is set. Any exception from the checks counts as false.
        /// </summary>
        private bool ShowDetails(string path, bool isFile = false)
        {
            try
            {
                if (isFile)
                    return Directory.Exists(this.OrdnerClickCommandText) && File.Exists(path);

                return Directory.Exists(this.OrdnerClickCommandText) && Directory.Exists(path);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Lets the user choose the main folder and loads it from scratch.
        /// </summary>
        private void ShowFolderBrowserDialog()
        {
            var dialog = new Win.FolderBrowserDialog();

            if (this.OrdnerClickCommandText != "")
                dialog.SelectedPath = this.OrdnerClickCommandText;

            // Cancel keeps the loaded files.
            if (dialog.ShowDialog() != Win.DialogResult.OK)
                return;

            var path = dialog.SelectedPath;

            // An empty selection keeps the current folder and files.
            if (path != "")
            {
                this.OrdnerClickCommandText = path;

                // Both lists are cleared before loading, because GetAllFiles skips names already
                // present and would otherwise keep files of the old folder.
                this.mtl_files.Clear();
                this.OBS_parameter.Clear();

                this.GetAllFiles(path);
            }
        }

        /// <summary>
        /// Closes the split flyout, hides the pick list and detaches every handler the split dialog
        /// attached, including the pick-list handler if plus was pressed without a pick.
        /// </summary>
        private void Split_Cancel_Click(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, this.splitDialog));
            this.splitDialog.lbParameter.Visibility = Visibility.Hidden;
            this.splitDialog.plus.Click -= this.Split_Plus_Click;
            this.splitDialog.minus.Click -= this.Split_Minus_Click;
            this.splitDialog.OK_Button.Click -= this.Split_OK_Click;
            this.splitDialog.Cancel_Button.Click -= this.Split_Cancel_Click;
            this.splitDialog.lbParameter.SelectionChanged -= this.ListBox_SelectionChanged;
        }

        /// <summary>
        /// Removes the selected target from both the dialog and the recorded names; with nothing
        /// selected it shows a warning.
        /// </summary>
        private void Split_Minus_Click(object sender, RoutedEventArgs e)
        {
            if (this.splitDialog.parameterList.SelectedItems.Count > 0)
            {
                var item = (ListViewItem) this.splitDialog.parameterList.SelectedItem;
                this.splitDialog.parameterList.Items.Remove(item);
                this.splitParameterList.Remove(item.Content.ToString());
            }
            else
            {
                WeakReferenceMessenger.Default.Send(new GTAskUserMessage(
                    app.Resources[caution].ToString(),
                    app.Resources["MatBro_ParamRemove"].ToString(),
                    MessageDialogStyle.Affirmative));
            }
        }

        /// <summary>
        /// Splits the column's value in each file with a value into the chosen target columns, then
        /// selects those columns so they show. An empty separator shows a warning and keeps the
        /// flyout open.
        /// </summary>
        private void Split_OK_Click(object sender, RoutedEventArgs e)
        {
            if (this.splitDialog.enteredSplit.Text.ToCharArray().Length == 0)
            {
                WeakReferenceMessenger.Default.Send(new GTAskUserMessage(
                    app.Resources[caution].ToString(),
                    app.Resources["MatBro_EnterSplitValue"].ToString(),
                    MessageDialogStyle.Affirmative));
                return;
            }

            // Each character of the separator text is its own separator, so ";," splits at both
            // ";" and ",".
            var splitOn = this.splitDialog.enteredSplit.Text.ToCharArray();
            var files = this.GetSplitFiles(splitOn);

            foreach (var file in files)
            {
                this.SplitParameterValue(file, splitOn);
            }

            foreach (var s in this.splitParameterList)
            {
                this.OBS_parameter.Where(x => x.Name == s).ElementAt(0).Selected = true;
            }

            WeakReferenceMessenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, this.splitDialog));
            this.splitDialog.lbParameter.Visibility = Visibility.Hidden;
            this.splitDialog.plus.Click -= this.Split_Plus_Click;
            this.splitDialog.minus.Click -= this.Split_Minus_Click;
            this.splitDialog.OK_Button.Click -= this.Split_OK_Click;
            this.splitDialog.Cancel_Button.Click -= this.Split_Cancel_Click;
        }

        /// <summary>
        /// Offers as targets the columns not yet chosen whose merged type equals the source
        /// column's type, sorted by name, and waits for one pick.
        /// </summary>
        private void Split_Plus_Click(object sender, RoutedEventArgs e)
        {
            this.splitDialog.lbParameter.Items.Clear();

            foreach (GTListParameter l in this.OBS_parameter)
            {
                if (!this.splitParameterList.Contains(l.Name) &&
                    l.Type == this.OBS_parameter.Where(x => x.Name == this.headerName).ElementAt(0).Type)
                {
                    var item = new ListBoxItem {Content = l.Name};
                    this.splitDialog.lbParameter.Items.Add(item);
                }
            }

            this.splitDialog.lbParameter.Items.SortDescriptions.Add(new SortDescription("Content",
                ListSortDirection.Ascending));
            this.splitDialog.lbParameter.Visibility = Visibility.Visible;
            this.splitDialog.lbParameter.SelectionChanged += this.ListBox_SelectionChanged;
        }

        /// <summary>
        /// Reads "key = value" lines of one block into the parameter: name, default, description,
        /// type and access. Any other key shows a warning naming it, and parsing goes on with the
        /// next line. Example: "Type = Real" sets Type to "Real".
        /// </summary>
        private void SplitParameterInformation(string m, GTParameter param)
        {
            // Group x is the key up to the first blank, group y the rest of the line after "=" and
            // blanks; they are numbered 1 and 2 because the pattern has no unnamed groups.
            var regex = new Regex(@"(?'x'[^\s]*)[\s]*=[\s]*(?'y'(?<!\s).*)", RegexOptions.Multiline);

            var match = regex.Match(m);

            while (match.Success)
            {
                switch (match.Groups[1].Value.ToLower())
                {
                    case "name":
                        param.Name = match.Groups[2].Value.Trim();
                        break;

                    case "default":
                        param.SetValueWithoutChange(match.Groups[2].Value.Trim());

                        // The test sees the name only when the name line came before the default
                        // line in the block; an empty default appearance "''" is then stored as
                        // "'-'".
                        if (param.Name == "PTC_DEFAULT_APPEARANCE" && param.Value == "''")
                            param.Value = "'-'";

                        break;

                    case "description":
                        param.Description = match.Groups[2].Value.Trim();
                        break;

                    case "type":
                        param.Type = match.Groups[2].Value.Trim();
                        break;

                    case "access":
                        param.Access = match.Groups[2].Value.Trim();
                        break;

                    default:
                        WeakReferenceMessenger.Default.Send(new GTAskUserMessage(
                            this.app.Resources["MatBro_Failure"].ToString(),
                            match.Groups[1].Value.Trim() + " " +
                            this.app.Resources["MatBro_FailureParameter"],
                            MessageDialogStyle.Affirmative));
                        break;
                }

                match = match.NextMatch();
            }
        }

        /// <summary>
        /// Splits the source value and assigns the parts to the chosen targets in order; targets
        /// beyond the parts get the fallback text, and all targets lose their unset mark. Example:
        /// "A;B" with targets X, Y, Z gives X "A", Y "B", Z "'-'". The source column keeps its
        /// value.
        /// </summary>
        private void SplitParameterValue(GTMtlFile f, char[] splitOn)
        {
            string[] parts = f.Parameter.Values.Where(x => x.Name == this.headerName).ElementAt(0).Value
                .Split(splitOn);
            if (parts.Length > 0)
            {
                for (int i = 0; i < this.splitParameterList.Count; i++)
                {
                    // The lookup relies on each file holding every listed parameter, as
                    // AddParamToAllFiles and OK_Button_Click arrange.
                    GTParameter split = f.Parameter.Values.Where(x => x.Name == this.splitParameterList[i])
                        .ElementAt(0);

                    if (i < parts.Length)
                    {
                        split.Value = parts[i];
                    }
                    else
                    {
                        split.Value = this.splitDialog.enteredFallback.Text;
                    }

                    split.Unset = "White";
                }
            }
        }

        /// <summary>
        /// Switches the subfolder search. Turning it on reads the additional files into the current
        /// lists; turning it off reloads the folder only when a loaded file came from a subfolder.
        /// </summary>
        private void SubFolder_Checked()
        {
            if (option == SearchOption.TopDirectoryOnly)
            {
                option = SearchOption.AllDirectories;
                this.GetAllFiles(this.OrdnerClickCommandText);
                Check = true;
            }
            else
            {
                option = SearchOption.TopDirectoryOnly;

                // File names with a backslash were found in subfolders, so only then does the list
                // need a fresh top-level reload.
                if (this.mtl_files.Any(x => x.FileName.Contains("\\")))
                    this.ReloadFiles(MessageDialogResult.Affirmative);

                Check = false;
            }
        }
    }
}
