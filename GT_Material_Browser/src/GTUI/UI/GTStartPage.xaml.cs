/*
 * Builds and drives a DataGrid of material files (GTMtlFile rows) whose parameter columns are
 * created at run time from the view model's parameter list, and routes header and cell context
 * menus, edits, drag-and-drop path boxes and CSV export to that view model (sp). Columns are added
 * when a parameter is selected. They are removed when it is deselected or leaves the list. Each
 * column's DisplayIndex is written back into the parameter's Index so the order survives. Handlers
 * share state through fields: columnheader, mtlfile and success from the last single-cell edit,
 * and dgcell and selectedCellList for multi-cell edits. A license flyout on first load, and saving
 * settings on a pre-shutdown message, frame the page's lifetime.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Media;
using System.Security;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Xml;
using GT_Material_Browser.Daten;
using GT_Material_Browser.Enum;
using GT_Material_Browser.Properties;
using GT_Material_Browser.UI;
using GTUI.Messages;
using GTUI.Navigation;
using GTUI.ViewModel;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using Application = System.Windows.Application;
using DataGrid = System.Windows.Controls.DataGrid;
using DataGridCell = System.Windows.Controls.DataGridCell;
using RichTextBox = System.Windows.Controls.RichTextBox;
using TextBox = System.Windows.Controls.TextBox;
using TreeHelper = MahApps.Metro.Controls.TreeHelper;
using GTUI.i18n;

namespace GTUI.UI
{
    /// <summary>
    /// Interaction logic for GTStartPage.xaml
    /// </summary>

    public partial class GTStartPage
    {
        /// <summary>
        /// Created once; the constructor presets its separator to a comma. CsvExport shows it in a
        /// flyout, and ExportAsCsv reads the separator when the file is written.
        /// </summary>
        private readonly GT_Material_Browser.UI.GTCsvExportDialog _csvExportDialog;
        private readonly GTLicense licenseDialog = new GTLicense();
        /// <summary>
        /// Cells gathered while a Shift or Ctrl key is down (DG_KeyDown). DG_MultiCellEditEnding
        /// consumes the list and clears it.
        /// </summary>
        private readonly List<DataGridCellInfo> selectedCellList;
        /// <summary>
        /// The view model every handler works on. It is taken once from the DataContext present
        /// after InitializeComponent and kept even when NavigationService_LoadCompleted later
        /// replaces DataContext.
        /// </summary>
        private readonly GTStartPageViewModel sp;
        /// <summary>
        /// Parameter name of the column last edited or acted on. deleteFileParameter_Click keeps
        /// the previous value when the current cell's column is missing or read-only.
        /// </summary>
        private string columnheader;
        /// <summary>
        /// Set by GetHeaderName. It keeps its previous value when the clicked header has no
        /// content.
        /// </summary>
        private string headerName = "";
        /// <summary>
        /// Current cell when a multi-selection key was released. A multi edit applies only when
        /// editing ends on this cell, and only to cells in its column.
        /// </summary>
        private DataGridCellInfo dgcell;
        private GTMtlFile mtlfile;
        private GTListParameter param;
        /// <summary>
        /// Result of sp.CheckValue for the last single-cell edit. SetValueForAll writes values only
        /// while this is true.
        /// </summary>
        private bool success;

        public GTStartPage()
        {
            InitializeComponent();
            // NavigationService_LoadCompleted may swap the page's DataContext after a frame
            // navigation.
            GTNavigation.Frame.NavigationService.Navigated += NavigationService_LoadCompleted;
            sp = this.DataContext as GTStartPageViewModel;
            selectedCellList = new List<DataGridCellInfo>();
            param = new GTListParameter();
            this.DataContext = sp;

            _csvExportDialog = new GT_Material_Browser.UI.GTCsvExportDialog();
            _csvExportDialog.separator.Text = ",";

            // Item property changes such as Selected rebuild the columns, while adding or removing
            // parameters prunes columns. The call with nulls builds the initial columns; the
            // handler ignores its arguments.
            sp.OBS_parameter.ItemPropertyChanged += ParameterListSelectionChanged;
            sp.OBS_parameter.CollectionChanged += OBS_parameter_CollectionChanged;
            ParameterListSelectionChanged(null, null);

            // WeakReferenceMessenger throws when a recipient registers twice for the same message
            // type, so each registration is guarded.
            if (!WeakReferenceMessenger.Default.IsRegistered<GTPreShutdownMessage>(this))
                WeakReferenceMessenger.Default.Register<GTPreShutdownMessage>(this, Save);
            if (!WeakReferenceMessenger.Default.IsRegistered<GTScrollDatagridMessage>(this))
                WeakReferenceMessenger.Default.Register<GTScrollDatagridMessage>(this, ScrollDatagrid);
        }

        /// <summary>
        /// Adds any missing columns for selected parameters first, then removes every column whose
        /// parameter is no longer selected.
        /// </summary>
        public void ParameterListSelectionChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sp.OBS_parameter.Any(x => x.Selected))
                AddNewColumns();

            // Backwards, so a removal does not move the next column onto the index just checked.
            for (var i = DG.Columns.Count - 1; i >= 0; i--)
                try
                {
                    // A header is mapped back to a parameter name by undoubling underscores, e.g.
                    // "PTC__BEND__TABLE" to "PTC_BEND_TABLE". A column with no matching parameter
                    // makes ElementAt(0) throw, and the empty catch keeps that column.
                    if (!sp.OBS_parameter.Where(x => x.Name == DG.Columns[i]?.Header?.ToString().Replace("__", "_")).ElementAt(0).Selected)
                        DG.Columns.Remove(DG.Columns[i]);
                }
                catch
                {
                    // ignored
                }
        }

        private void AddNewColumns()
        {
            // All work is done by ColumnBuildIndexer, which also creates missing columns.
            ColumnBuildIndexer();

        }

        /// <summary>
        /// On load, if the acceptance marker file under the user's application data folder is
        /// missing, the license flyout is shown and its buttons are wired. Both button handlers
        /// detach themselves.
        /// </summary>
        private void ClientContent_Loaded(object sender, RoutedEventArgs e)
        {
            if (!File.Exists(
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "galrora",
                        "GENIUS_TOOLS_MaterialBrowser_accept.txt")))
            {
                WeakReferenceMessenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true,
                    licenseDialog, null, true));
                licenseDialog.OK_Button.Click += License_OK_Button_Click;
                licenseDialog.Cancel_Button.Click += License_Cancel_Button_Click;
            }
        }

        /// <summary>
        /// Walks selected parameters in Index order. It creates a column where no header matches,
        /// then copies each matching column's DisplayIndex into the parameter's Index so the next
        /// OrderBy follows the user's column order. Example: with three columns present, a newly
        /// added column gets DisplayIndex 3, and that parameter's Index becomes 3.
        /// </summary>
        private void ColumnBuildIndexer()
        {
            foreach (var columnlist in sp.OBS_parameter.OrderBy(y => y.Index).Where(x => x.Selected))
            {
                var columnName = columnlist.Name;
                // Exact, case-sensitive match, so only the type "Bool" gets the YES/NO column.
                var isBool = string.Equals(columnlist.Type, "Bool");

                if (!DG.Columns.Any(x => x.Header != null && x.Header.ToString().Replace("__", "_") == columnName))
                    CreateColumns(columnName, isBool);

                for (var i = 0; i < DG.Columns.Count; i++)
                    try
                    {
                        if (DG.Columns[i].Header != null && columnlist.Name == DG.Columns[i].Header.ToString().Replace("__", "_"))
                            columnlist.Index = DG.Columns[i].DisplayIndex;
                    }
                    catch
                    {
                        // ignored
                    }
            }
        }

        private void CopyFile_Click(object sender, RoutedEventArgs e)
        {
            // The menu's PlacementTarget is the TextBlock it opened on. That TextBlock's
            // DataContext is the row's GTMtlFile.
            var columnsSender = (ContextMenu)((MenuItem)sender).Parent;
            var descriptionTextSender = (TextBlock)columnsSender.PlacementTarget;

            var file = (GTMtlFile)descriptionTextSender.DataContext;
            sp.CopyFile(file);
        }

        private void Create_Click(object sender, RoutedEventArgs e)
        {
            // GetHeaderName fills headerName from the header the menu was opened on; the view
            // model call then uses it.
            GetHeaderName(sender);
            sp.CreateParameterForAll(headerName);
        }

        /// <summary>
        /// Bool columns show the value as read-only text and edit it through a non-editable
        /// ComboBox with YES and NO that opens at once. Template columns have no Binding of their
        /// own, so ClipboardContentBinding supplies the value that copying, and thus the CSV
        /// export, uses.
        /// </summary>
        private void CreateColumnBoolParam(string parameterName, Style cellStyle)
        {
            var col = new DataGridTemplateColumn
            {
                Header = parameterName.Replace("_", "__"),
                ClipboardContentBinding = new Binding("Parameter[" + parameterName + "].Value"),
            };

            // The template is built as XAML text so the parameter name can be put into the indexer
            // path Parameter[name].Value. The name is escaped for XML and for the binding markup,
            // so it cannot end the binding or add markup; characters that are special in binding
            // paths still make the binding fail.
            var cellTemplate =
                XamlReader.Load(
                    XmlReader.Create(new StringReader(
                        $"<DataTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"> \r\n                        <ComboBox ContextMenu=\"{{DynamicResource CellContextMenu}}\"\r\n                            Text=\"{{Binding Parameter[{EscapeForXaml(parameterName)}].Value}}\" IsEditable=\"False\" IsDropDownOpen=\"True\">\r\n                            <ComboBox.Items>\r\n                               <ComboBoxItem Content=\"YES\"/>\r\n                               <ComboBoxItem Content=\"NO\"/>\r\n                            </ComboBox.Items>\r\n                        </ComboBox> \r\n                    </DataTemplate>"))) as
                    DataTemplate;
            // Editing template: the YES/NO ComboBox, bound two-way to the parameter value.
            col.CellEditingTemplate = cellTemplate;

            var cellTemplate2 = XamlReader.Load(
                    XmlReader.Create(new StringReader(
                        $"<DataTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"> \r\n                        <TextBlock Text=\"{{Binding Parameter[{EscapeForXaml(parameterName)}].Value, Mode=OneWay}}\"/> \r\n                    </DataTemplate>"))) as
                DataTemplate;
            // Display template: one-way TextBlock, so viewing a cell never writes back.
            col.CellTemplate = cellTemplate2;

            DG.Columns.Add(col);
            col.CellStyle = cellStyle;
        }

        /// <summary>
        /// The name with a backslash before each character that ends a part of the binding markup,
        /// then with the characters of XML as entities.
        /// </summary>
        private static string EscapeForXaml(string parameterName)
        {
            // Example: "A=B<C" becomes "A\=B<C" after the regex, then "A\=B&lt;C" after
            // SecurityElement.Escape, which replaces <, >, &, " and ' with entities.
            return SecurityElement.Escape(Regex.Replace(parameterName, @"[\\=,}]", @"\$&"));
        }

        /// <summary>
        /// Chooses the column kind by name. Bool parameters get YES/NO, appearance, cross-hatch and
        /// bend-table parameters get a ComboBox over a view-model list, and every other parameter
        /// gets a plain text column. Each kind receives the cell style from CreateDgCellStyle.
        /// </summary>
        private void CreateColumns(string parameterName, bool isBoolParam)
        {
            var cellStyle = CreateDgCellStyle(parameterName);

            if (isBoolParam)
            {
                CreateColumnBoolParam(parameterName, cellStyle);
                return;
            }
            // Matches "PTC_DEFAULT_APPEARANCE" and any name with the prefix, such as
            // "PTC_APPEARANCE_1". Items show a swatch from AmbientColorBrush next to the name.
            if (parameterName == "PTC_DEFAULT_APPEARANCE" || parameterName.StartsWith("PTC_APPEARANCE_"))
            {
                CreateComboBoxColumn(parameterName, cellStyle, "DataContext.DmtAppearanceList",
                                              @"<DockPanel>
                                                <Rectangle Fill=""{Binding AmbientColorBrush}"" Width=""16"" Height=""16"" Margin=""0,2,5,2"" DockPanel.Dock=""Left"" />
                                                <TextBlock Text=""{Binding Name}"" DockPanel.Dock=""Left"" />
                                              </DockPanel>");
                return;
            }
            if (parameterName == "PTC_XHATCH_FILE")
            {
                CreateComboBoxColumn(parameterName, cellStyle, "DataContext.PatHatchList", @"<TextBlock Text=""{Binding Name}"" ToolTip=""{Binding Path=Description}"" />");
                return;
            }
            if (parameterName == "PTC_BEND_TABLE")
            {
                // Items are shown as themselves ({Binding .}), so BendTableList is displayed
                // through each item's ToString.
                CreateComboBoxColumn(parameterName, cellStyle, "DataContext.BendTableList", @"<TextBlock Text=""{Binding .}"" />");
                return;
            }

            // Each "_" in the header is doubled. Every lookup elsewhere reverses this with
            // Replace("__", "_") to get the parameter name back.
            var col = new DataGridTextColumn
            {
                Header = parameterName.Replace("_", "__"),
            };
            DG.Columns.Add(col);
            col.Binding = new Binding("Parameter[" + parameterName + "].Value");
            col.CellStyle = cellStyle;
            // Gives the editing TextBox the same cell context menu as the cell itself.
            CreateEditingElementStyle(col);
        }

        /// <summary>
        /// itemsSource is a path relative to the element named DG, so "DataContext.X" reads list X
        /// from the grid's DataContext. itemTemplate is inserted as raw XAML inside the inner
        /// DataTemplate and must be valid in the presentation namespace. The ComboBox is editable,
        /// so a value outside the list can be typed in.
        /// </summary>
        private void CreateComboBoxColumn(string parameterName, Style cellStyle, string itemsSource, string itemTemplate)
        {
            var col = new DataGridTemplateColumn
            {
                Header = parameterName.Replace("_", "__"),
                ClipboardContentBinding = new Binding("Parameter[" + parameterName + "].Value"),
            };

            var cellTemplate =
                XamlReader.Load(
                    XmlReader.Create(new StringReader(
                        $"<DataTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"> \r\n                        <ComboBox ItemsSource=\"{{Binding ElementName=DG, Path={itemsSource}}}\" ContextMenu=\"{{DynamicResource CellContextMenu}}\"\r\n                            Text=\"{{Binding Parameter[{EscapeForXaml(parameterName)}].Value}}\" IsEditable=\"True\" IsDropDownOpen=\"True\" StaysOpenOnEdit=\"True\">\r\n                            <ComboBox.ItemTemplate>\r\n                                <DataTemplate>{itemTemplate}</DataTemplate>\r\n                            </ComboBox.ItemTemplate>\r\n                        </ComboBox> \r\n                    </DataTemplate>"))) as
                    DataTemplate;
            col.CellEditingTemplate = cellTemplate;

            var cellTemplate2 = XamlReader.Load(
                    XmlReader.Create(new StringReader(
                        $"<DataTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"> \r\n                        <TextBlock Text=\"{{Binding Parameter[{EscapeForXaml(parameterName)}].Value, Mode=OneWay}}\"/> \r\n                    </DataTemplate>"))) as
                DataTemplate;
            col.CellTemplate = cellTemplate2;

            DG.Columns.Add(col);
            col.CellStyle = cellStyle;
        }

        /// <summary>
        /// Builds one cell style per parameter. Changed turns the text MediumSeaGreen, and the
        /// border brush is bound to the Unset string ("White" or "Red"). The string is converted to
        /// a brush by the binding's type conversion, and Unset_RedBoxer and the edit handlers set
        /// it.
        /// </summary>
        private Style CreateDgCellStyle(string parameterName)
        {
            Style style = new Style(typeof(DataGridCell));
            DataTrigger trigger = new DataTrigger
            {
                Binding = new Binding("Parameter[" + parameterName + "].Changed"),
                Value = true
            };
            trigger.Setters.Add(new Setter(ForegroundProperty, Brushes.MediumSeaGreen));
            style.Triggers.Add(trigger);
            Setter setter = new Setter()
            {
                Property = Border.BorderBrushProperty,
                Value = new Binding("Parameter[" + parameterName + "].Unset")
            };
            style.Setters.Add(setter);
            Setter setter2 = new Setter()
            {
                Property = ContextMenuProperty,
                Value = new DynamicResourceExtension("CellContextMenu")
            };
            style.Setters.Add(setter2);
            // When NotRed is true, the trigger applies the same context menu setter again.
            DataTrigger dtwithcontextmenu = new DataTrigger()
            {
                Binding = new Binding("Parameter[" + parameterName + "].NotRed"),
                Value = true
            };
            dtwithcontextmenu.Setters.Add(setter2);
            style.Triggers.Add(dtwithcontextmenu);
            return style;
        }

        private void CreateEditingElementStyle(DataGridTextColumn d)
        {
            // Based on the application's TextBox style. FindResource throws if no such style is
            // found.
            Style style = new Style(typeof(TextBox))
            {
                BasedOn = (Style)FindResource(typeof(TextBox))
            };
            Setter setter3 = new Setter()
            {
                Property = ContextMenuProperty,
                Value = new DynamicResourceExtension("CellContextMenu")
            };
            style.Setters.Add(setter3);
            d.EditingElementStyle = style;
        }

        /// <summary>
        /// Takes only the first dropped path and writes it to both the text box and the view model.
        /// The other *_OnDrop handlers follow the same pattern.
        /// </summary>
        private void CrossHatchDir_OnDrop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
                return;

            var dropPath = ((string[])e.Data.GetData(DataFormats.FileDrop))?.FirstOrDefault();
            if (dropPath == null)
                return;

            crossHatchDir.Text = dropPath;
            sp.CrossHatchDir = dropPath;
        }

        private void CrossHatchDir_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter commits typed text; until then the view model keeps its old path.
            if (e.Key == Key.Return)
                sp.CrossHatchDir = crossHatchDir.Text;
        }

        private void CsvExport(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true,
                _csvExportDialog, null, true));
            // The handlers are added each time the dialog opens. Cancel and the OK path
            // (ExportAsCsv) remove both.
            _csvExportDialog.OK_Button.Click += CsvExport_OK_Button_Click;
            _csvExportDialog.Cancel_Button.Click += CsvExport_Cancel_Button_Click;
        }
        private void CsvExport_Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            // Hides the flyout and detaches both handlers, matching the attachment in CsvExport.
            WeakReferenceMessenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, _csvExportDialog, null, true));
            _csvExportDialog.OK_Button.Click -= CsvExport_OK_Button_Click;
            _csvExportDialog.Cancel_Button.Click -= CsvExport_Cancel_Button_Click;
        }
        private void CsvExport_OK_Button_Click(object sender, RoutedEventArgs e)
        {
            // If the save dialog is cancelled, nothing happens; the flyout stays open with its
            // handlers still attached.
            var filter = new Microsoft.Win32.SaveFileDialog
            {
                Filter = "CSV file (*.csv)|*.csv"
            };
            // Starts the save dialog in the current browse folder when one is set.
            var path = sp.OrdnerClickCommandText;
            if (path != null)
                filter.InitialDirectory = path;

            if (filter.ShowDialog() == true)
                ExportAsCsv(filter.FileName);

        }

        /// <summary>
        ///     Creates a csv-string out of the datagrid (requirement: selection not read-only)
        /// </summary>
        /// <param name="separator"> uses a seperator</param>
        /// <returns> csv string </returns>
        private string DataGridToCsv(string separator)
        {
            //Select all cells
            DG.SelectAllCells();
            // IncludeHeader makes the first copied line the column headers. The copy goes through
            // the system clipboard, so the clipboard's previous text is replaced.
            DG.ClipboardCopyMode = DataGridClipboardCopyMode.IncludeHeader;
            //Copy to clipboard
            ApplicationCommands.Copy.Execute(null, DG);
            //Unselect cells
            DG.UnselectAllCells();
            
            var csvStr = Clipboard.GetText();
            // Header is the text before the first '\n'. If there is none, Substring throws and
            // ExportAsCsv shows the error message.
            var header = csvStr.Substring(0, csvStr.IndexOf('\n'));
            var realHeader = header.Replace("__", "_").Replace("\t\t", GTLangUtil.GetTranslation("MatBro_Filename") + "\t" + GTLangUtil.GetTranslation("MatBro_Materialname") + "\t");
            // The tabs between the cells become the separator. A value containing the separator or
            // a quote is put in quotes, with its quotes doubled.
            csvStr = string.Join("\r\n", csvStr.Replace(header, realHeader).Split(new[] { "\r\n" }, StringSplitOptions.None)
                .Select(line => string.Join(separator, line.Split('\t')
                    .Select(v => v.Contains(separator) || v.Contains("\"") ? "\"" + v.Replace("\"", "\"\"") + "\"" : v))));
            // Example with separator ",": the cell values 5,5 and a"b become "5,5" and "a""b".
            // With an empty separator, Contains("") is true, so every value is quoted.
            return csvStr;
        }

        private void deleteFileParameter_Click(object sender, RoutedEventArgs e)
        {
            var columnsSender = (ContextMenu)((MenuItem)sender).Parent;
            var descriptionTextSender = columnsSender.PlacementTarget;

            // The menu may open on the cell itself or on an element inside it, such as an editing
            // TextBox or ComboBox. In that case the nearest DataGridCell ancestor is used.
            var cell = descriptionTextSender as DataGridCell;

            if (cell == null)
                try
                {
                    cell = TreeHelper.TryFindParent<DataGridCell>(columnsSender.PlacementTarget);
                }
                catch
                {
                    return;
                }

            columnheader = DG.CurrentCell.Column?.IsReadOnly == false ? DG.CurrentCell.Column.Header.ToString().Replace("__", "_") : columnheader;

            // After deleting, the border colours are recomputed and the column indexes are
            // rebuilt.
            mtlfile = cell.DataContext as GTMtlFile;
            sp.DeleteInFile(mtlfile, columnheader);
            Unset_RedBoxer();
            ColumnBuildIndexer();
        }

        private void Description_Click(object sender, RoutedEventArgs e)
        {
            var columnsSender = (ContextMenu)((MenuItem)sender).Parent;
            var cell = (DataGridCell)columnsSender.PlacementTarget;
            // This menu's cell belongs to a row bound to a GTListParameter, not to a GTMtlFile.
            param = (GTListParameter)cell.DataContext;
            sp.DescriptionClick(param);
        }

        /// <summary>
        /// Single-cell commit for editable columns. It passes the new text to sp.SelectType, stores
        /// sp.CheckValue's result in success, and clears a red border once a missing value gets
        /// non-empty text. Any exception is written to the console, and the edit still ends.
        /// </summary>
        private void DG_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                if (DG.CurrentCell.IsValid)
                    if (DG.CurrentCell.Column.IsReadOnly == false)
                    {
                        columnheader = e.Column.Header.ToString().Replace("__", "_");
                        mtlfile = e.EditingElement.DataContext as GTMtlFile;

                        // Text columns edit through a TextBox. Template columns give a
                        // ContentPresenter whose first visual child is the ComboBox.
                        var textbox = e.EditingElement as TextBox;

                        if (textbox != null)
                        {
                            sp.SelectType(mtlfile, columnheader, textbox.Text);
                            success = sp.CheckValue(mtlfile, columnheader, textbox.Text);

                            // Only a parameter that exists with a null value gets its border reset
                            // to "White", and only for non-empty input.
                            if (mtlfile.Parameter.Values.Any(x => x.Name == columnheader && x.Value == null) && textbox.Text != "")
                                mtlfile.Parameter.Values.Where(x => x.Name == columnheader && x.Value == null).ElementAt(0)
                                    .Unset = "White";
                        }
                        else
                        {
                            var presenter = e.EditingElement as ContentPresenter;

                            if (presenter != null)
                            {
                                var comboBox =
                                    VisualTreeHelper.GetChild(presenter, 0) as ComboBox;
                                if (comboBox == null)
                                    return;
                                sp.SelectType(mtlfile, columnheader, comboBox.SelectedItem as string);
                                success = sp.CheckValue(mtlfile, columnheader, comboBox.SelectedItem as string);

                                if (mtlfile.Parameter.Values.Any(x => x.Name == columnheader && x.Value == null) && comboBox.SelectedItem != null && comboBox.SelectedItem as string != "")
                                    mtlfile.Parameter.Values.Where(x => x.Name == columnheader && x.Value == null)
                                        .ElementAt(0).Unset = "White";
                            }
                        }
                    }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Editing went wrong: " + ex);
            }
        }

        /// <summary>
        /// After a column is dragged, Index values follow the new order and borders are recomputed.
        /// Recolouring errors are shown in a message box.
        /// </summary>
        private void DG_ColumnDisplayIndexChanged(object sender, DataGridColumnEventArgs e)
        {
            ColumnBuildIndexer();

            try
            {
                Unset_RedBoxer();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.ToString());
            }
        }

        /// <summary>
        /// A focused cell goes straight into edit mode, so one click starts editing.
        /// </summary>
        private void DG_Focus(object sender, RoutedEventArgs e)
        {
            Type originalSourceType = e.OriginalSource.GetType();
            if (originalSourceType == typeof(DataGridCell))
            {
                DataGrid dg = sender as DataGrid;
                dg.BeginEdit(e);
                // Removing the handler first keeps it attached once however often cells are
                // selected.
                DG.KeyDown -= DG_KeyDown;
                DG.KeyDown += DG_KeyDown;
            }
        }

        private void DG_KeyDown(object sender, KeyEventArgs e)
        {
            // Key names such as LeftShift, RightShift, LeftCtrl and RightCtrl contain these words.
            // Each currently selected cell is added once.
            if (e.Key.ToString().Contains("Shift") || e.Key.ToString().Contains("Ctrl"))
                foreach (DataGridCellInfo dataGridCellInfo in DG.SelectedCells)
                    if (!selectedCellList.Contains(dataGridCellInfo))
                        selectedCellList.Add(dataGridCellInfo);

            // Removing before adding keeps exactly one KeyUp handler attached.
            DG.KeyUp -= DG_KeyUp;
            DG.KeyUp += DG_KeyUp;
        }

        private void DG_KeyUp(object sender, KeyEventArgs e)
        {
            // Needs at least two collected cells; a single cell is handled by DG_CellEditEnding
            // alone.
            if (selectedCellList.Count > 1)
            {
                dgcell = DG.CurrentCell;
                // The multi-edit handler stays attached once. After the first run it finds the list
                // empty and does nothing.
                DG.CellEditEnding -= DG_MultiCellEditEnding;
                DG.CellEditEnding += DG_MultiCellEditEnding;
            }
        }
        private void DG_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Recolours borders and rebuilds indexes when the grid loses focus. Errors are
                // shown in a message box.
                Unset_RedBoxer();
                ColumnBuildIndexer();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.ToString());
            }
        }

        /// <summary>
        /// Copies the edited text to every collected cell, but only when the edit ends on dgcell.
        /// It reads ComboBox.Text, not SelectedItem. The early returns in the ComboBox branch leave
        /// the list as it is; every other path clears it.
        /// </summary>
        private void DG_MultiCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (selectedCellList.Any())
            {
                if (DG.CurrentCell.IsValid && DG.CurrentCell == dgcell)
                {
                    var text = string.Empty;

                    var textbox = e.EditingElement as TextBox;

                    if (textbox == null)
                    {
                        var presenter = e.EditingElement as ContentPresenter;

                        if (presenter == null)
                            return;
                        var comboBox =
                            VisualTreeHelper.GetChild(presenter, 0) as ComboBox;

                        if (comboBox == null)
                            return;

                        text = comboBox.Text;
                    }
                    else
                    {
                        text = textbox.Text;
                    }

                    // SetValueForAll skips cells outside dgcell's column, so a selection spanning
                    // two columns only changes the edited column.
                    foreach (DataGridCellInfo cell in selectedCellList)
                        SetValueForAll(cell, text);
                }
            }
            selectedCellList.Clear();
        }

        private void DG_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Takes the same menu out of the grid's resources and adds it back under the same key,
            // then makes it visible.
            ContextMenu obj = (ContextMenu)DG.Resources["HeaderContextMenu"];
            DG.Resources.Remove("HeaderContextMenu");
            DG.Resources.Add("HeaderContextMenu", obj);
            obj.Visibility = Visibility.Visible;
        }

        /// <param name="filePath"> csv export </param>
        private void ExportAsCsv(string filePath)
        {
            // The separator is read when the export runs, so edits made in the dialog after it
            // opened are used.
            var separator = _csvExportDialog.separator.Text;
            try
            {
                var dataGridCsv = DataGridToCsv(separator);
                // WriteAllText replaces any existing file. A failure here or in DataGridToCsv
                // shows the error message instead of the success message.
                File.WriteAllText(filePath, dataGridCsv);

                WeakReferenceMessenger.Default.Send(new GTAskUserMessage("MatBro_CsvExport_Title_Success", "MatBro_CsvExport_Message_Success", null, filePath, MessageDialogStyle.Affirmative));
            }
            catch
            {
                WeakReferenceMessenger.Default.Send(new GTAskUserMessage("MatBro_CsvExport_Title_Error", "MatBro_CsvExport_Message_Error", MessageDialogStyle.Affirmative));
            }

            // On success and on error alike, the flyout is hidden and both handlers are detached.
            WeakReferenceMessenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, _csvExportDialog, null, true));
            _csvExportDialog.OK_Button.Click -= CsvExport_OK_Button_Click;
            _csvExportDialog.Cancel_Button.Click -= CsvExport_Cancel_Button_Click;
        }

        private void GetHeaderName(object sender)
        {
            var columnsSender = (ContextMenu)((MenuItem)sender).Parent;
            // Header menus open on a DataGridColumnHeader. Its Content is the doubled-underscore
            // header text.
            var descriptionTextSender = (DataGridColumnHeader)columnsSender.PlacementTarget;
            if(descriptionTextSender.Content != null)
                headerName = descriptionTextSender.Content.ToString().Replace("__", "_");
        }

        private void GlobalDmtPath_OnDrop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
                return;

            var dropPath = ((string[])e.Data.GetData(DataFormats.FileDrop))?.FirstOrDefault();
            if (dropPath == null)
                return;

            globalDmtPath.Text = dropPath;
            // Same pattern as CrossHatchDir_OnDrop, for the global .dmt path.
            sp.GlobalDmtPath = dropPath;
        }

        private void GlobalDmtPath_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                sp.GlobalDmtPath = globalDmtPath.Text;
        }

        private void GraphicsLibDir_OnDrop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
                return;

            var dropPath = ((string[])e.Data.GetData(DataFormats.FileDrop))?.FirstOrDefault();
            if (dropPath == null)
                return;

            graphicsLibDir.Text = dropPath;
            sp.GraphicsLibDir = dropPath;
        }

        private void GraphicsLibDir_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                sp.GraphicsLibDir = graphicsLibDir.Text;
        }

        /// <summary>
        /// Runs whenever the header menu's visibility changes. Headers with content get their items
        /// enabled by SetMenuItems; headers without content, such as the empty leading columns, get
        /// every item disabled.
        /// </summary>
        private void HeaderContextMenu_VisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var cm = (ContextMenu)sender;
            var headerButton = (DataGridColumnHeader)cm.PlacementTarget;

            if (headerButton.Content != null)
            {
                var cmHeader = headerButton.Content.ToString();

                if (cmHeader.Contains("__"))
                    cmHeader = cmHeader.Replace("__", "_");

                var mItems = new List<MenuItem>();

                foreach (MenuItem mItem in cm.Items)
                    mItems.Add(mItem);

                SetMenuItems(mItems, cmHeader);
            }
            else
            {
                foreach (MenuItem mItem in cm.Items) mItem.IsEnabled = false;
            }
        }

        private void IfThen_Click(object sender, RoutedEventArgs e)
        {
            GetHeaderName(sender);
            sp.IfThenClick(headerName);
        }

        private bool IsFileDropInvalid(bool isFile, string dropPath)
        {
            // File targets need a .dmt extension in any letter case, e.g. "mat.DMT". Folder
            // targets are rejected when the path has any extension.
            if (isFile)
                return Path.GetExtension(dropPath).ToLower() != ".dmt";
            return Path.HasExtension(dropPath);
        }

        private void License_Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            licenseDialog.OK_Button.Click -= License_OK_Button_Click;
            licenseDialog.Cancel_Button.Click -= License_Cancel_Button_Click;
            WeakReferenceMessenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, licenseDialog,
                null, true));
            // The marker file is not created, so the license shows again on the next start. The
            // process ends with exit code 0.
            Environment.Exit(0);
        }

        private void License_OK_Button_Click(object sender, RoutedEventArgs e)
        {
            // CreateDirectory does nothing if the folder exists. The empty marker file is closed
            // at once through Dispose, and its presence alone skips the license on later loads.
            Directory.CreateDirectory(
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "galrora"));
            File.Create(
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "galrora",
                    "GENIUS_TOOLS_MaterialBrowser_accept.txt")).Dispose();
            licenseDialog.OK_Button.Click -= License_OK_Button_Click;
            licenseDialog.Cancel_Button.Click -= License_Cancel_Button_Click;
            WeakReferenceMessenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, licenseDialog,
                null, true));
        }

        private void MaterialNameContextMenu_OnIsVisibleChanged(object sender,
            DependencyPropertyChangedEventArgs e)
        {
            // The menu's items are enabled only while at least one file's material name status is
            // Different.
            var visible = sp.mtl_files.Any(x => x.MaterialNameStatus == GTMaterialNameStatus.Different);
            foreach (MenuItem mItem in ((ContextMenu)sender).Items)
                mItem.IsEnabled = visible;
        }

        private void NavigationService_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // Navigations without extra data leave the page unchanged. Otherwise ExtraData is cast
            // to GTMenuItem.
            if (e.ExtraData == null) return;
            var target = ((GTMenuItem)e.ExtraData).Text;

            if (target.StartsWith("No "))
            {
                // Menu texts starting with "No " switch the page to the button-page view model
                // taken from the Ioc container. The field sp still points to the original view
                // model.
                DataContext = Ioc.Default.GetService<GTButtonPageViewModel>();
            }
        }

        private void OBS_parameter_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removes columns whose header matches no parameter in the list. Indexes 0 and 1 are
            // never removed; with five columns, only 4, 3 and 2 are checked.
            for (var i = DG.Columns.Count - 1; i >= 0; i--)
                try
                {
                    if (!sp.OBS_parameter.Any(x => x.Name == DG.Columns[i]?.Header?.ToString().Replace("__", "_")))
                        if (i > 1)
                            DG.Columns.Remove(DG.Columns[i]);
                }
                catch
                {
                    // ignored
                }
        }

        private void Path_OnDrop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
                return;

            var dropPath = ((string[])e.Data.GetData(DataFormats.FileDrop))?.FirstOrDefault();
            if (dropPath == null)
                return;

            path.Text = dropPath;
            sp.OrdnerClickCommandText = dropPath;
            // Unlike the other path boxes, a dropped browse folder also calls sp.Path_Update.
            sp.Path_Update();
        }

        private void Path_OnPreviewDragOver(object sender, DragEventArgs e)
        {
            var txtBox = sender as TextBox;
            if (txtBox == null)
                return;

            // Shared by the path boxes. Only the box named "globalDmtPath" uses the .dmt file
            // rule; the others use the folder rule.
            var isDmtGlobal = txtBox.Name == "globalDmtPath";

            var dragEventIsValid = true;

            if (e.Data.GetDataPresent(DataFormats.FileDrop, true))
            {
                var dropFiles = (string[])e.Data.GetData(DataFormats.FileDrop, true);
                // Only the first dropped path is checked.
                if (dropFiles == null || IsFileDropInvalid(isDmtGlobal, dropFiles[0]))
                    dragEventIsValid = false;
            }
            else
            {
                dragEventIsValid = false;
            }

            if (!dragEventIsValid)
            {
                e.Effects = DragDropEffects.None;
            }

            // Handled in both cases, so the Effects value set here is what the drag ends up with.
            e.Handled = true;
        }

        private void Path_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                sp.OrdnerClickCommandText = path.Text;
        }

        private void Save(object recipient, GTPreShutdownMessage obj)
        {
            // Rebuilding indexes first makes each parameter's Index match the current column order
            // before sp.SaveSavedParameter stores the parameters.
            ColumnBuildIndexer();
            sp.SaveSavedParameter();
            Settings.Default.PathSetting = sp.OrdnerClickCommandText;
            Settings.Default.SubfolderSetting = sp.Check;
            Settings.Default.GlobalDmtSetting = sp.GlobalDmtPath;
            Settings.Default.CrossHatchSetting = sp.CrossHatchDir;
            Settings.Default.SheetMetalSetting = sp.SheetMetDir;
            Settings.Default.GraphicsLibSetting = sp.GraphicsLibDir;
            // Persists the paths and the subfolder flag in the application settings.
            Settings.Default.Save();
        }

        private void ScrollDatagrid(object recipient, GTScrollDatagridMessage obj)
        {
            // Payloads that are not a GTMtlFile are ignored.
            if (!(obj?.ItemToShow is GTMtlFile fileToShow))
                return;
            DG.ScrollIntoView(fileToShow);
        }

        private void Set_Click(object sender, RoutedEventArgs e)
        {
            GetHeaderName(sender);
            sp.SetValueClick(headerName);
        }
        private void SetMaterialName_Click(object sender, RoutedEventArgs e)
        {
            sp.SetMaterialName();
        }

        /// <summary>
        /// Expects at least four menu items in fixed order. Item 0 is enabled when any file holds
        /// the parameter with a null value. Items 1 to 3 are enabled when any file holds it with a
        /// value. Example: if all files have values, item 0 is disabled; if no file has the
        /// parameter, all four are disabled.
        /// </summary>
        private void SetMenuItems(List<MenuItem> mItems, string cmHeader)
        {
            var isSelected = true;
            var isExist = true;

            foreach (var fileInList in sp.mtl_files)
            {
                if (fileInList.Parameter.Values.Any(x => x.Name == cmHeader && x.Value == null)) isSelected = false;
                if (fileInList.Parameter.Values.Any(x => x.Name == cmHeader && x.Value != null)) isExist = false;
            }

            if (isSelected)
                mItems[0].IsEnabled = false;
            else
                mItems[0].IsEnabled = true;

            if (isExist)
            {
                mItems[1].IsEnabled = false;
                mItems[2].IsEnabled = false;
                mItems[3].IsEnabled = false;
            }
            else
            {
                mItems[1].IsEnabled = true;
                mItems[2].IsEnabled = true;
                mItems[3].IsEnabled = true;
            }
        }

        private void SetValueForAll(DataGridCellInfo cell, string text)
        {
            // These locals shadow the fields of the same names, so this method leaves columnheader
            // and mtlfile unchanged.
            var columnheader = cell.Column.Header.ToString().Replace("__", "_");
            if ((columnheader == dgcell.Column.Header.ToString().Replace("__", "_")) == false) return;
            var mtlfile = cell.Item as GTMtlFile;
            if (mtlfile == null) return;
            // Writes only to the first parameter with the column's name, and only while the last
            // single-cell check passed. Non-empty text also resets the border to "White".
            if (mtlfile.Parameter.Values.Any(x => x.Name == columnheader) && success)
            {
                mtlfile.Parameter.Values.Where(x => x.Name == columnheader).ElementAt(0).Value = text;
                if (text != "")
                    mtlfile.Parameter.Values.Where(x => x.Name == columnheader).ElementAt(0).Unset =
                        "White";
            }
        }

        private void SheetMetDir_OnDrop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
                return;

            var dropPath = ((string[])e.Data.GetData(DataFormats.FileDrop))?.FirstOrDefault();
            if (dropPath == null)
                return;

            sheetMetDir.Text = dropPath;
            // Same pattern as CrossHatchDir_OnDrop, for the sheet-metal folder.
            sp.SheetMetDir = dropPath;
        }

        private void SheetMetDir_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                sp.SheetMetDir = sheetMetDir.Text;
        }

        private void Split_Click(object sender, RoutedEventArgs e)
        {
            GetHeaderName(sender);
            // Uses the header under the context menu, like the other header menu handlers.
            sp.SplitParameter(headerName);
        }

        private void Unset_RedBoxer()
        {
            // Recolours only parameters marked Changed. A value gives a "White" border and a null
            // value gives "Red"; unchanged parameters keep their border. The strings feed the
            // BorderBrush binding made in CreateDgCellStyle.
            foreach (var mtlFile in sp.mtl_files)
                foreach (var gtParameter in mtlFile.Parameter.Values.Where(x => x.Changed))
                    if (gtParameter.Value != null)
                        gtParameter.Unset = "White";
                    else
                        gtParameter.Unset = "Red";
        }
    }
}
