/*
 * Wraps GCM push registration and turns the registration callbacks into C# events. Constructing an
 * engine stores it in NotificationsContext.Engine, where other code can reach it to call the
 * Service methods. Each Service method raises its matching event only when a handler is attached.
 * Registration and unregistration both go through the activity in AndroidContext.ctx.
 */
using System;
using Android.Content;
using Zenvodor.Common.Services.Game.Notifications;
using Gcm.Client;

namespace Zenvodor.Common.Services.Game
{
    public class NotificationEngine
    {
        public static string[] SENDER_IDS = new string[] { "YOUR_GCM_SENDER_ID" };

        public string ChannelName { get; set; }
        public event Action<string> ChannelUriLoaded;
        public event Action<string> ChannelUriError;
        public event Action<string> ToastReceived;

        public NotificationEngine(string channelName)
        {
            ChannelName = channelName;
            // The most recently constructed engine replaces any earlier one as the static target.
            NotificationsContext.Engine = this;
        }

        public void LoadPushChannel()
        {
            // The device and manifest checks run before Register, so problems with either are
            // reported before a registration request is made.
            GcmClient.CheckDevice(AndroidContext.ctx);
            GcmClient.CheckManifest(AndroidContext.ctx);            
            GcmClient.Register(AndroidContext.ctx, NotificationEngine.SENDER_IDS);
        }

        public void DisableNotificationsIfActive()
        {
            GcmClient.UnRegister(AndroidContext.ctx);            
        }

        public void ServiceRegistred(string registrationId)
        {
            // The null check skips the event when nothing is subscribed. The registration ID is
            // passed on as the channel identifier.
            if(ChannelUriLoaded != null)
                ChannelUriLoaded(registrationId);
        }

        public void ServiceUnegistred(string registrationId)
        {
        }

        public void ServiceError(string errorMessage)
        {
            if(ChannelUriError != null)
                ChannelUriError(errorMessage);
        }

        public void ServiceReceivedMessage(string message)
        {
            if(ToastReceived != null)
                ToastReceived(message);
        }
    }
}
