/*
 * Pushes folder and file paths from the page's text boxes into the start-page view model shared
 * through the service container. Each box gets its value either from the first path of a file
 * drop, which also fills the box, or from its own text when Return is pressed. A preview drag-over
 * handler rejects drops that don't suit the target box. Two collection-view filters hide empty
 * references and material files that have no references.
 */
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using GT_Material_Browser.Daten;
using GTUI.ViewModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using DataFormats = System.Windows.DataFormats;
using TextBox = System.Windows.Controls.TextBox;

// ReSharper disable once CheckNamespace

namespace GT_Material_Browser.UI
{
  /// <summary>
  ///   Interaction logic for GTReferencePage.xaml
  /// </summary>
  public partial class GTReferencePage
  {
    private readonly GTStartPageViewModel _model;

    public GTReferencePage()
    {
      InitializeComponent();
      // The view model is taken from the default container rather than created here, so the page
      // works on the instance registered there.
      _model = Ioc.Default.GetService<GTStartPageViewModel>();
      DataContext = _model;

      // The toggle starts checked exactly when it is enabled; if it is disabled later,
      // ToggleButton_OnIsEnabledChanged clears it.
      GlobalDmtExpandBtn.IsChecked = GlobalDmtExpandBtn.IsEnabled;
    }

    private void CrossHatchDir_OnDrop(object sender, DragEventArgs e)
    {
      if( !e.Data.GetDataPresent( DataFormats.FileDrop ) )
        return;

      var droppedFilePaths = e.Data.GetData( DataFormats.FileDrop ) as string[];

      // Only the first dropped path is used and any further items are ignored; data that isn't a
      // string array ends the handler without changes.
      string droppedFilePath = droppedFilePaths?.FirstOrDefault();
      if( droppedFilePath == null )
        return;

      crossHatchDir.Text = droppedFilePath;
      _model.CrossHatchDir = droppedFilePath;
    }

    /// <summary>
    /// Only Return commits the typed text to the model; other keys pass through untouched.
    /// </summary>
    private void CrossHatchDir_OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
      if( e.Key == Key.Return )
        _model.CrossHatchDir = crossHatchDir.Text;
    }

    private void GlobalDmtPath_OnDrop(object sender, DragEventArgs e)
    {
      if( !e.Data.GetDataPresent( DataFormats.FileDrop ) )
        return;

      var droppedFilePaths = e.Data.GetData( DataFormats.FileDrop ) as string[];

      string droppedFilePath = droppedFilePaths?.FirstOrDefault();
      if( droppedFilePath == null )
        return;

      globalDmtPath.Text = droppedFilePath;
      _model.GlobalDmtPath = droppedFilePath;
    }

    private void GlobalDmtPath_OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
      if( e.Key == Key.Return )
        _model.GlobalDmtPath = globalDmtPath.Text;
    }

    private void GraphicsLibDir_OnDrop(object sender, DragEventArgs e)
    {
      if( !e.Data.GetDataPresent( DataFormats.FileDrop ) )
        return;

      var droppedFilePaths = e.Data.GetData( DataFormats.FileDrop ) as string[];

      string droppedFilePath = droppedFilePaths?.FirstOrDefault();
      if( droppedFilePath == null )
        return;

      graphicsLibDir.Text = droppedFilePath;
      _model.GraphicsLibDir = droppedFilePath;
    }

    private void GraphicsLibDir_OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
      if( e.Key == Key.Return )
        _model.GraphicsLibDir = graphicsLibDir.Text;
    }

    /// <summary>
    /// True means the drop is rejected. For a file target, any extension other than .dmt fails, in
    /// any case: "a.DMT" passes and "a.txt" fails. For a folder target, any path with an extension
    /// fails.
    /// </summary>
    private bool IsFileDropInvalid(bool isFile, string dropPath) => isFile
                                                                      ? Path.GetExtension( dropPath ).ToLower() != ".dmt"
                                                                      : Path.HasExtension( dropPath );

    private void Path_OnDrop(object sender, DragEventArgs e)
    {
      if( !e.Data.GetDataPresent( DataFormats.FileDrop ) )
        return;

      var droppedFilePaths = e.Data.GetData( DataFormats.FileDrop ) as string[];

      string droppedFilePath = droppedFilePaths?.FirstOrDefault();
      if( droppedFilePath == null )
        return;

      path.Text = droppedFilePath;
      _model.OrdnerClickCommandText = droppedFilePath;
      // Unlike the other boxes, a drop here also triggers the refresh, as Return does through the
      // box's key binding to PathUpdateCommand.
      _model.Path_Update();
    }

    private void Path_OnPreviewDragOver(object sender, DragEventArgs e)
    {
      if( !( sender is TextBox senderBox ) )
        return;

      // Only the globalDmtPath box expects a file; every other box sharing this handler is treated
      // as a folder target.
      bool isFile = senderBox.Name == "globalDmtPath";
      bool fileDropAccepted = true;

      if( e.Data.GetDataPresent( DataFormats.FileDrop, true ) )
      {
        var filenames = e.Data.GetData( DataFormats.FileDrop, true ) as string[];
        // Only the first name is checked, in line with the drop handlers, which use only the first
        // path.
        if( filenames == null || IsFileDropInvalid( isFile, filenames[ 0 ] ) )
          fileDropAccepted = false;
      }
      else
      {
        fileDropAccepted = false;
      }

      if( !fileDropAccepted )
        e.Effects = DragDropEffects.None;

      // The event is marked handled whether the drop is accepted or rejected, so the TextBox's own
      // drag-over handling doesn't override the effect.
      e.Handled = true;
    }

    private void Path_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      if( e.Key == Key.Return )
        _model.OrdnerClickCommandText = path.Text;
    }

    private void References_OnFilter(object sender, FilterEventArgs e)
    {
      if( !( e.Item is GTSimpleMatRef o ) )
        return;

      // Hides references whose name is empty or a lone "-"; items of other types keep their
      // default acceptance.
      e.Accepted = o.Name != "" && o.Name != "-";
    }

    private void RefTreeSource_OnFilter(object sender, FilterEventArgs e)
    {
      if( !( e.Item is GTMtlFile mtl ) )
        return;

      var reference = mtl.MaterialReferences;
      // A material file is shown in the tree only if it has at least one reference.
      e.Accepted = reference.Any();
    }

    private void SheetMetDir_OnDrop(object sender, DragEventArgs e)
    {
      if( !e.Data.GetDataPresent( DataFormats.FileDrop ) )
        return;

      var droppedFilePaths = e.Data.GetData( DataFormats.FileDrop ) as string[];

      string droppedFilePath = droppedFilePaths?.FirstOrDefault();
      if( droppedFilePath == null )
        return;

      sheetMetDir.Text = droppedFilePath;
      _model.SheetMetDir = droppedFilePath;
    }

    private void SheetMetDir_OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
      if( e.Key == Key.Return )
        _model.SheetMetDir = sheetMetDir.Text;
    }

    private void ToggleButton_OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if( !( e.NewValue is bool isEnabled ) )
        return;

      if( !( sender is ToggleButton toggleButton ) )
        return;

      // Only a change to disabled acts: the button is unchecked so that a disabled toggle never
      // stays checked, and enabling it leaves IsChecked as it is.
      if( isEnabled )
        return;

      toggleButton.IsChecked = false;
    }
  }
}
