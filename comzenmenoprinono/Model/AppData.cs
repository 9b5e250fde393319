/*
 * Describes one entry with a title, image, audio file and group; a podcast entry starts with
 * IsChannel false.
 */
namespace com.zenmeno.prinono.Model
{
	public class AppData
	{
		public string Id { get; set; }

		public string Title { get; set; }

		public string Image { get; set; }

		public string AudioFile { get; set; }

		public string Group { get; set; }

		public string GroupImage { get; set; }

		public bool IsChannel { get; set; } = true;

		public bool IsNewsChannel { get; set; } = false;
	}

	public class PodcastAppData : AppData
	{
		public PodcastAppData ()
		{
			// Overrides the base default of true.
			IsChannel = false;
		}
	}
}
