/*
 * Movie output targets with explicit values: unknown -1, HD 0, SD 1, WEB 2.
 */
namespace Briradex.Export
{
    public enum MovieOutputFor
    {
        MOVEUSEFORUnKnown  = -1,
	  MOVEUSEFOR_HD       = 0,
	  MOVEUSEFOR_SD       = 1,
	  MOVEUSEFOR_WEB      = 2
    }
}
