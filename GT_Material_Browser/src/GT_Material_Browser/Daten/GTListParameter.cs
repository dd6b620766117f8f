using GTUI.ViewModel;

namespace GT_Material_Browser.Daten
{
    /// <summary>
    /// One entry of the parameter list: a column that the material grid can show. The selected
    /// entries are stored in the settings with their column position.
    /// </summary>
    public class GTListParameter : GTBindableBaseNoValidation
    {
        private string _color;
        private string _description;
        private int _index;
        private string _name;
        private bool _selected;
        private string _type;

        /// <summary>
        /// The row colour in the parameter list, such as "LightGray" for system parameters.
        /// </summary>
        public string Color
        {
            get => _color;
            set => SetProperty(ref _color, value);
        }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        public int Index
        {
            get => _index;
            set => SetProperty(ref _index, value);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }

        public string Type
        {
            get => _type;
            set => SetProperty(ref _type, value);
        }

        protected override void ChangeSetting(string propertyName)
        {
        }
    }
}
