/*
 * Streaming destination choices, with Custom as the zero default.
 */
namespace QUALETRO.Types
{
	public enum CdnProviders
	{
		Custom = 0,
		FacebookLive = 1,
		Akamai = 2,
		Wowza = 3,
		Youtube = 4,
		Restream = 5,
		Twitch = 6,
		LiveScale = 7,
		UStream = 8,
		Vimeo = 9
	}
}
