/*
 * Declares enums for expression kind, alarm state and alarm type, each member carrying an
 * explicitly assigned integer value.
 */
namespace StudioToolkitWrapper
{
    public enum ExprType
    {
        StringExpression = 0,
        Expression = 1,
    };

    public enum AlarmState
    {
        Off = 2,
        Ack = 1,
        On = 0,
    };

    public enum AlarmType
    {
        DevM = 100,
        DevP = 50,
        ChangeRate = 22,
        LoLo = 8,
        HiHi = 1,
        None = 0,
        Lo = 4,
        Hi = 2,
    };
}
