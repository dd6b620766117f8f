/*
 * One entry of the sub-type image list: an image path plus a visibility string that the new dat
 * file window switches between "Visible" and "Collapsed" to filter the list. Only changes to
 * Visibility raise PropertyChanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace IfxEdit.Ifx
{
    public class SubTypeIcon : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private string imgsource = "";
        /// <summary>
        /// The window searches this path for type words and strips it to a resource key, so the
        /// file name must follow the model_number_detail.gif pattern.
        /// </summary>
        public string ImgSource
        {
            get { return imgsource; }
            set { imgsource = value; }
        }

        private string visibility = "";
        public string Visibility
        {
            get { return visibility; }
            set
            {
                visibility = value;
                NotifyPropertyChanged();
            }
        }

        public SubTypeIcon(string iimgsource, string ivisibility)
        {
            ImgSource = iimgsource;
            Visibility = ivisibility;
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
