/*
 * Builds one StringField for each declared enum value, in Enum.GetValues order, and keeps the
 * selected one. The setter passes a real change on to onChanged. Reset bypasses the setter but
 * still reports the initial value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Mvvm;
using VBECS.ClientDomain.Extensions;
using VBECS.ClientDomain.Models;

namespace VBECS.ClientDomain.ViewModels
{
    /// <summary>
    /// Picks one value of an enum, each shown by its [Description]; every change is passed to
    /// onChanged.
    /// </summary>
    public class SelectListItemViewModel<T> : BindableBase where T : struct, Enum
    {
        private readonly T _initial;
        private readonly Action<T> _onChanged;
        private StringField<T> _selectedField;

        public SelectListItemViewModel(T initial, Action<T> onChanged)
        {
            _initial = initial;
            _onChanged = onChanged;
            Fields = Enum.GetValues(typeof(T)).Cast<T>().Select(x => new StringField<T>(x.DescriptionAttr(), x)).ToList();
            _selectedField = field(initial);
        }

        public IList<StringField<T>> Fields { get; }

        public StringField<T> SelectedField
        {
            get => _selectedField;
            set
            {
                // SetProperty compares by reference here, so selecting the entry that is already
                // selected does nothing. Setting null raises the change but does not call
                // onChanged.
                if (SetProperty(ref _selectedField, value) && value != null) _onChanged?.Invoke(value.Data);
            }
        }

        /// <summary>Selects the initial value again and always reports it.</summary>
        public void Reset()
        {
            // The field is written directly, so the setter's change check is skipped and onChanged
            // is called once, below.
            _selectedField = field(_initial);
            RaisePropertyChanged(nameof(SelectedField));
            _onChanged?.Invoke(_initial);
        }

        /// <summary>
        /// Throws if the value has no entry, for example an initial value cast from an undefined
        /// number. If two members share a number, the first entry wins.
        /// </summary>
        private StringField<T> field(T value) => Fields.First(x => EqualityComparer<T>.Default.Equals(x.Data, value));
    }
}
