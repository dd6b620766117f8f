using System;
using GTUI.ViewModel;

namespace GT_Material_Browser.Daten
{
    /// <summary>
    /// One parameter block of a material file. Setting <see cref="Value"/> to a new value marks the
    /// parameter as changed; <see cref="Unset"/> is the border colour of its cell, "Red" while it
    /// has no value in the file.
    /// </summary>
    public class GTParameter : GTBindableBaseNoValidation, ICloneable
    {
        private string _access;
        private bool _changed;
        private string _description;
        private string _name;
        private string _type;
        private string _unset = "White";
        private string _value;

        public GTParameter()
        {
        }

        public GTParameter(string name)
        {
            _name = name;
        }

        public string Access
        {
            get => _access;
            set => SetProperty(ref _access, value);
        }

        public bool Changed
        {
            get => _changed;
            set => SetProperty(ref _changed, value);
        }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public bool NotRed => Unset != "Red";

        public string Type
        {
            get => _type;
            set => SetProperty(ref _type, value);
        }

        public string Unset
        {
            get => _unset;
            set
            {
                if (SetProperty(ref _unset, value))
                    OnPropertyChanged(nameof(NotRed));
            }
        }

        public string Value
        {
            get => _value;
            set
            {
                // Empty text on a parameter the file lacks creates nothing; only Create parameter
                // does that, through ForceSetValueWithChange.
                if (_value == null && value == "")
                    return;
                if (SetProperty(ref _value, value))
                    Changed = true;
            }
        }

        /// <summary>
        /// A copy that is not marked as changed.
        /// </summary>
        public object Clone()
        {
            return new GTParameter(Name)
            {
                _value = Value,
                _type = Type,
                _description = Description,
                _access = Access,
                _unset = Unset
            };
        }

        /// <summary>
        /// Sets the value and marks the parameter as changed, even when the value stays the same.
        /// </summary>
        public void ForceSetValueWithChange(string value)
        {
            SetProperty(ref _value, value, nameof(Value));
            Changed = true;
        }

        /// <summary>
        /// Sets the value as read from the file, without marking a change.
        /// </summary>
        public void SetValueWithoutChange(string value)
        {
            SetProperty(ref _value, value, nameof(Value));
        }

        protected override void ChangeSetting(string propertyName)
        {
        }
    }
}
