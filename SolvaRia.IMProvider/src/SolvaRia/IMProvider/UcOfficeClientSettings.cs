/*
 * Gives Office a COM-visible client settings object whose indexer answers the settings-loaded
 * query with true; OnSettingChanged is not raised anywhere in this class.
 */
using Microsoft.Office.Uc;
using System;
using System.Runtime.InteropServices;

namespace SolvaRia.IMProvider;

[ClassInterface(ClassInterfaceType.None)]
[ComVisible(true)]
[ComSourceInterfaces(typeof(_IClientSettingsEvents))]
public class UcOfficeClientSettings : ClientSettings
{
    public event _IClientSettingsEvents_OnSettingChangedEventHandler OnSettingChanged;

    public object this[ClientSettingsType settingType]
    {
        get
        {
            // Only ucClientSettingsSettingLoaded has a value here, returned as a boxed true.
            if (settingType == ClientSettingsType.ucClientSettingsSettingLoaded)
            {
                return true;
            }

            throw new NotImplementedException();
        }
        set => throw new NotImplementedException();
    }

    public bool CanSetValue(ClientSettingsType settingType)
    {
        throw new NotImplementedException();
    }
}
