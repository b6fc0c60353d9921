/*
 * Contract for the busy light controller: enabling it, ringing sound and volume settings, test
 * ringing, and setting the displayed presence mode.
 */
using System.Collections.Generic;
using SolvaRia.BusyLight;
using System.Threading.Tasks;

namespace SolvaRia.BusyLight.Interfaces
{
    public interface IBusyLight
    {
        bool UseBusyLight { get; set; }
        List<string> BusyLightRingingSounds { get; }
        string BusyLightRingingSound { get; set; }
        int BusyLightRingingVolume { get; set; }

        void StartRingingTest(string ringingSoundName, int ringingVolume);

        void StopRingingTest();

        /// <summary>
        /// force reapplies the mode even when it equals the current one.
        /// </summary>
        Task SetModeAsync(BusyLightMode newBusyLightMode, bool force = false);
    }
}
