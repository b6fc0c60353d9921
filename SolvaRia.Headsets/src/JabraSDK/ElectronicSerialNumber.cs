/*
 * Plain data holder pairing an integer key with a string value.
 */
namespace JabraSDK
{
    internal class ElectronicSerialNumber: IElectronicSerialNumber
    {
		public int Key { get; set; }

		public string Value { get; set; }
    }
}
