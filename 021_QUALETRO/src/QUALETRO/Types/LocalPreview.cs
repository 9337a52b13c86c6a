/*
 * Which stream the local preview shows; the zero default is side by side.
 */
namespace QUALETRO.Types
{
	public enum LocalPreview
	{
        Preview_SideBySide = 0,
        Preview_Primary = 1,
        Preview_Secondary = 2,
        Preview_Disabled = 3
	}
}
