/*
 * Holds a single string property, AppDataId, with no other data.
 */
namespace com.zenmeno.prinono.Model
{
	public class NewsData
	{
		public string AppDataId { get; set; }
	}
}
