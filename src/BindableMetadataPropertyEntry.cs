/*
 * Wraps a MetadataProperty as a bindable row. The constructor copies its key, value name and value
 * type into change-notifying properties, cutting the text to a character limit. Toggling
 * IsFavorite runs one of two injected commands before it raises the change.
 */
using System;
using CalriNia.Services.MetadataProviderService;
using Peppermint.DataBinding;
using Sirenix.Serialization;

[Serializable]
public class BindableMetadataPropertyEntry : BindableObject
{
    private MetadataProperty _metadataProperty;
    private string _name;
    private string _value;
    private MetadataValueType _valueType;
    private bool _isFavorite;
    private readonly DelegateCommand _setFavoriteCommand;
    private readonly DelegateCommand _unsetFavoriteCommand;

    public BindableMetadataPropertyEntry(MetadataProperty metadataProperty, DelegateCommand setFavoriteCommand, DelegateCommand unsetFavoriteCommand, int characterLimit)
    {
        MetadataProperty = metadataProperty;
        // Key and Value.Name are cut with Truncate; with characterLimit 4, a key "Weight" becomes
        // "Weig".
        Name = Truncate(MetadataProperty.Key, characterLimit);
        Value = Truncate(MetadataProperty.Value.Name, characterLimit);
        ValueType = MetadataProperty.Value.Type;
        _setFavoriteCommand = setFavoriteCommand;
        _unsetFavoriteCommand = unsetFavoriteCommand;
        // This is assigned after both commands are stored because the setter runs them: the
        // backing field starts false, so a property already marked favourite runs the
        // set-favourite command here.
        IsFavorite = metadataProperty.IsFavorite;
    }

    public MetadataProperty MetadataProperty
    {
        get => _metadataProperty;
        private set => _metadataProperty = value;
    }

    [OdinSerialize]
    public string Name
    {
        get => _name;
        private set => SetProperty(ref _name, value);
    }

    [OdinSerialize]
    public string Value
    {
        get => _value;
        private set => SetProperty(ref _value, value);
    }

    [OdinSerialize]
    public MetadataValueType ValueType
    {
        get => _valueType;
        private set => SetProperty(ref _valueType, value);
    }

    [OdinSerialize]
    public bool IsFavorite
    {
        get => _isFavorite;
        set
        {
            // Assigning the current value does nothing, so neither command runs again for an
            // unchanged state.
            if (value == _isFavorite)
            {
                return;
            }

            if (value)
            {
                _setFavoriteCommand.Execute();
            }
            else
            {
                _unsetFavoriteCommand.Execute();
            }

            SetProperty(ref _isFavorite, value);
        }
    }

    /// <summary>
    /// Null returns null; a negative maxLength on any non-null string reaches Substring, which
    /// throws.
    /// </summary>
    public static string Truncate(string value, int maxLength)
    {
        if (value == null)
        {
            return null;
        }

        if (value.Length > maxLength)
        {
            return value.Substring(0, maxLength);
        }

        return value;
    }
}
