/*
 * Screen size classes numbered 1 to 5 from smallest to largest, plus NotSet as 6.
 */
namespace com.zenmeno.prinono.Markups.Enums
{
    public enum eScreenSizes
    {
        ExtraSmall = 1,

        Small = 2,

        Medium = 3,

        Large = 4,

        ExtraLarge = 5,

        NotSet = 6
    }
}
