/// <summary>
/// Address translation modes, with No as zero, so a default value means no translation.
/// </summary>
public enum IpTranslationMode
{
    No=0,
    STUN=1,
    IP=2
}
