/*
 * Contract to switch blocking of the device's sleep mode on or off.
 */
namespace com.zenmeno.prinono.Model
{
    public  interface ISleepModeHandler
    {
        void BlockSleepMode(bool blockSleepMode);
    }
}
