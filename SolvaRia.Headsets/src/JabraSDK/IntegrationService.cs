using System;

namespace JabraSDK
{
    /// <summary>
    /// Links the softphone client to the helper application and reports its telephony readiness and
    /// window focus; only one client id can be connected at a time.
    /// </summary>
    internal class IntegrationService : IIntegrationService
    {
        public event EventHandler FocusChanged;

        /// <summary>
        /// Guid.Empty means no client is connected, so DisconnectClient with an empty id matches
        /// only when nothing is connected.
        /// </summary>
        private Guid myId;
        private bool connected;

        private bool hasAudioInputDeviceNameBeenSet;
        private bool hasAudioOutputDeviceNameBeenSet;
        private bool hasCallControlDeviceNameBeenSet;

        internal IntegrationService()
        {
            myId = Guid.Empty;
        }

		/// <summary>
		/// Write-only: any state other than ReadyForTelephony is sent to the native side as not
		/// ready.
		/// </summary>
		public ClientStateId ClientState
		{
			set
			{
				// Native errors are swallowed so that setting the state never throws to the
				// caller.
				try
				{
					Helpers.NativeProvider.SetSoftphoneReady(value == ClientStateId.ReadyForTelephony);
				}
				catch (Exception)
				{
					// If the connection has been disconnected, and someone keeps setting the state, we should
					// consider whether an exception should be thrown here or if just keep silently failing.
				}
			}
		}

		/// <summary>
		/// Validates in this order: id, name, version, then the already-connected check, so a bad
		/// argument is reported before a duplicate connect. Returns whether the native connection
		/// succeeded.
		/// </summary>
		public bool ConnectClient(Guid id, string clientName, Version clientVersion)
        {
            if (id.Equals(Guid.Empty))
            {
                throw new ArgumentException("Invalid GUID", "id");
            }

            if (string.IsNullOrEmpty(clientName))
            {
                throw new ArgumentException("Client name must be specified", "ClientName");
            }

            if (clientVersion == null)
            {
                throw new ArgumentNullException("ClientVersion", "Client version cannot be null");
            }

            if (connected)
            {
                throw new InvalidOperationException("Client is already connected");
            }

            // The id is passed to the native side as its default string form.
            connected = Helpers.NativeProvider.ConnectToJabraApplication(id.ToString(), clientName);
            // The id is stored only on success, so a failed connect leaves myId empty and a later
            // DisconnectClient with that id returns without doing anything.
            if (connected)
            {
                myId = id;
                ClientState = ClientStateId.ReadyForTelephony;
            }
            else
            {
                ClientState = ClientStateId.NotReadyForTelephony;
            }

            return connected;
        }

		/// <summary>
		/// Does nothing unless the id matches the one from a successful ConnectClient.
		/// </summary>
		public void DisconnectClient(Guid id)
		{
			if (id != myId)
			{
				return;
			}

			// Disconnects first, then clears the local state. The readiness flag is sent as false
			// twice: once through ClientState and once directly.
			Helpers.NativeProvider.DisconnectFromJabraApplication();
			ClientState = ClientStateId.NotReadyForTelephony;
			connected = false;
			myId = Guid.Empty;
			Helpers.NativeProvider.SetSoftphoneReady(false);
		}

		public string AudioInputDeviceName
        {
            set
            {
                Helpers.CheckDeviceStatusForExceptions(DeviceStatus.NotSupported);

                // When not connected, the value is ignored and the call returns without error.
                if (!connected)
                {
                    return;
                }

                try
                {
                    // Only the first value after connecting is recorded; later values are ignored.
                    // The flag is never reset on disconnect.
                    if (hasAudioInputDeviceNameBeenSet)
                    {
                        // Don't know how to set the audio input device. The current state is something that must be left as is.
                        return;
                    }

                    hasAudioInputDeviceNameBeenSet = true;
                }
                catch (Exception)
                {
                    // If the connection has been disconnected, and someone keeps setting the state, we should
                    // consider whether an exception should be thrown here or if just keep silently failing.
                }
            }
        }

        public string AudioOutputDeviceName
        {
            set
            {
                Helpers.CheckDeviceStatusForExceptions(DeviceStatus.NotSupported);

                if (!connected)
                {
                    return;
                }

                try
                {
                    if (hasAudioOutputDeviceNameBeenSet)
                    {
                        // Don't know how to set the audio output device. The current state is something that must be left as is.
                        return;
                    }

                    hasAudioOutputDeviceNameBeenSet = true;
                }
                catch (Exception)
                {
                    // If the connection has been disconnected, and someone keeps setting the state, we should
                    // consider whether an exception should be thrown here or if just keep silently failing.
                }
            }
        }

        public string CallControlDeviceName
        {
            set
            {
                Helpers.CheckDeviceStatusForExceptions(DeviceStatus.NotSupported);

                if (!connected)
                {
                    return;
                }

                try
                {
                    if (hasCallControlDeviceNameBeenSet)
                    {
                        // Don't know how to set the call control device. The current state is something that must be left as is.
                        return;
                    }

                    hasCallControlDeviceNameBeenSet = true;
                }
                catch (Exception)
                {
                    // If the connection has been disconnected, and someone keeps setting the state, we should
                    // consider whether an exception should be thrown here or if just keep silently failing.
                }
            }
        }

        /// <summary>
        /// Queries the native side on every read; nothing is cached.
        /// </summary>
        public bool IsInFocus => Helpers.NativeProvider.IsSoftphoneInFocus();
    }
}
