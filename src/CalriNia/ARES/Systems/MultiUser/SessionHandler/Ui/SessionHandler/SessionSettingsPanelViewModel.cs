/*
 * Exposes four multi-user toggles, auto share, auto receive, avatar visibility and avatar name
 * visibility, as bindable view model properties backed by an injected MultiUserModel. Getters read
 * the model directly; setters write the model, then update a private backing field through
 * SetProperty. Until Inject runs, every getter returns false and every setter is ignored. Changes
 * reported by the model are copied back through the matching property setter.
 */
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding;
using CalriNia.Services.MultiUser;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using Peppermint.DataBinding;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler.Ui.SessionHandler
{
    [CreateAssetMenu(menuName = "DataBinding/ViewModels/SessionSettingsPanelViewModel")]
    public class SessionSettingsPanelViewModel : SerializedViewModelBase
    {
        /// <summary>
        /// Set only by Inject; null until then, which triggers the false and ignore fallbacks.
        /// </summary>
        private MultiUserModel _multiUserModel;

        /// <summary>
        /// The getter never reads this field; it only serves SetProperty.
        /// </summary>
        private bool _isAutoShareEnabled;
        [OdinSerialize] public bool IsAutoShareEnabled
        {
            get
            {
                if (_multiUserModel == null)
                {
                    return false;
                }

                return _multiUserModel.IsAutoShareFilesEnabled;
            }
            set
            {
                if (_multiUserModel == null)
                {
                    return;
                }

                _multiUserModel.IsAutoShareFilesEnabled = value;
                // The model is written before SetProperty, so it already holds the new value when
                // the backing field changes.
                SetProperty(ref _isAutoShareEnabled, value);
            }
        }

        private bool _isAutoReceiveEnabled;
        [OdinSerialize] public bool IsAutoReceiveEnabled
        {
            get
            {
                if (_multiUserModel == null)
                {
                    return false;
                }

                return _multiUserModel.IsAutoReceiveFilesEnabled;
            }
            set
            {
                if (_multiUserModel == null)
                {
                    return;
                }

                _multiUserModel.IsAutoReceiveFilesEnabled = value;
                SetProperty(ref _isAutoReceiveEnabled, value);
            }
        }

        private bool _isAvatarVisible;
        [OdinSerialize] public bool IsAvatarVisible
        {
            get
            {
                if (_multiUserModel == null)
                {
                    return false;
                }

                return _multiUserModel.IsAvatarVisible;
            }
            set
            {
                if (_multiUserModel == null)
                {
                    return;
                }

                _multiUserModel.IsAvatarVisible = value;
                SetProperty(ref _isAvatarVisible, value);
            }
        }

        private bool _isAvatarNameVisible;
        [OdinSerialize] public bool IsAvatarNameVisible
        {
            get
            {
                if (_multiUserModel == null)
                {
                    return false;
                }

                return _multiUserModel.IsAvatarNameVisible;
            }
            set
            {
                if (_multiUserModel == null)
                {
                    return;
                }

                _multiUserModel.IsAvatarNameVisible = value;
                SetProperty(ref _isAvatarNameVisible, value);
            }
        }

        /// <summary>
        /// Zenject calls this during injection; from then on the model's changes reach this view
        /// model through the subscription.
        /// </summary>
        [Inject]
        public void Inject(MultiUserModel multiUserModel)
        {
            _multiUserModel = multiUserModel;

            _multiUserModel.PropertyChanged += MultiUserModel_PropertyChanged;
        }

        /// <summary>
        /// nameof yields the plain property names, so each case matches the name the model reports,
        /// and unlisted names are ignored. Each case goes through the setter, which writes the
        /// value back into the model and updates the backing field.
        /// </summary>
        private void MultiUserModel_PropertyChanged(object sender, string propertyName)
        {
            var model = sender as MultiUserModel;

            switch (propertyName)
            {
                case nameof(model.IsAutoShareFilesEnabled):
                    IsAutoShareEnabled = model.IsAutoShareFilesEnabled;
                    break;

                case nameof(model.IsAutoReceiveFilesEnabled):
                    IsAutoReceiveEnabled = model.IsAutoReceiveFilesEnabled;
                    break;

                case nameof(model.IsAvatarVisible):
                    IsAvatarVisible = model.IsAvatarVisible;
                    break;

                case nameof(model.IsAvatarNameVisible):
                    IsAvatarNameVisible = model.IsAvatarNameVisible;
                    break;
            }
        }
    }
}
