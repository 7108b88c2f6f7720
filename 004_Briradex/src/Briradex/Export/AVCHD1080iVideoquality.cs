/*
 * AVCHD 1080i video quality choices; AUTO is 11, and the _720 entries follow at 12 and 13.
 */
namespace Briradex.Export
{
    enum AVCHD1080iVideoquality
    {
        HP24,
        HP16,
        HP14,
        HP9,
        HP7,
        HP5,
        MP15,
        MP12,
        MP9,
        MP7,
        MP5,
        AUTO,
        HP9_720,
        HP6_720,
    }
}
