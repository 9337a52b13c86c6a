/*
 * Image file formats, with Unknown as the zero default.
 */
namespace QUALETRO.Types
{
    public enum ImageFileFormat
	{
		Unknown = 0,
		PNG = 1,
		JPEG = 2
	}
}
