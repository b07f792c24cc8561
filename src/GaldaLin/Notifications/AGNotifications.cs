/*
 * Picks a notification backend from a serialized setting and hands it out through the API
 * property. The backend is built lazily on the first read of API and then cached in
 * _currentImplementedAPI. On that same first read, if the test flag is set, it sends one sample
 * notification through the new backend.
 */
using System;
using SolvoTix;
using GaldaLin.Notifications.Implementation.AndroidIMPL;
using GaldaLin.Notifications.Implementation.NONE;
using GaldaLin.Notifications.Interfaces;
using UnityEngine;

namespace GaldaLin.Notifications
{
    [CAssetPath("AGNotifications")]
    public class AGNotifications : CScriptableSingleton<AGNotifications>
    {
        /// <summary>
        /// Read only when the backend is first built, so changing it after the first API access
        /// does not swap the cached instance.
        /// </summary>
        [SerializeField] private NotificationAPITypes _prefferedAPI;

        [SerializeField] private bool _submitTestNotification ;
        

        private AGNotificationAPI _currentImplementedAPI;

        public AGNotificationAPI API
        {
            get
            {
                // Only the first read builds the backend, so the test notification below fires at
                // most once per cached instance.
                if (_currentImplementedAPI == null)
                {
                    InitializeAPI();

                    if (_submitTestNotification)
                    {
                        var notif = new AGNotificaiton();

                        notif.Title = "Test notification title";
                        notif.Text = "Test notification text";
                        notif.ID = 999;
                        // The fire time is ten seconds after this first API access.
                        notif.FireTime = DateTime.Now.AddSeconds(10);

                        _currentImplementedAPI.FireNotification(notif);
                    }
                }

                return _currentImplementedAPI;
            }
        }   
   
        private void InitializeAPI()
        {
            AGNotificationAPI internalAPIToImplement = null;

            switch (_prefferedAPI)
            {
                case NotificationAPITypes.Android_IMPL :
                    internalAPIToImplement = new AndroidNotificationAPIImpl();
                    break;
                case NotificationAPITypes.NONE :
                    internalAPIToImplement = new NONEAPIImpl();
                    break;
                // Any enum value other than the two cases above falls back to the Android
                // implementation and logs it.
                default:
                    internalAPIToImplement = new AndroidNotificationAPIImpl();
                    Debug.Log("Unable to select specified Notifications API, selecting the Default one.");
                    break;
            }

            _currentImplementedAPI = internalAPIToImplement;
        }
    }

}
