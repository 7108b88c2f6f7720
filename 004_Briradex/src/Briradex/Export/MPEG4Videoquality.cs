/*
 * MPEG4 video quality choices, numbered HIGHT 0 through AVC_MP_3M 4.
 */
namespace Briradex.Export
{
    enum MPEG4Videoquality
    {
        HIGHT,
        LOW,
	AVC_HP_15M,
	AVC_MP_9M,
	AVC_MP_3M
    }
}
