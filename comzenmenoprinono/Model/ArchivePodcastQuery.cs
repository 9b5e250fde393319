/*
 * Shapes a request body of operation name, variables and query text, and the response that nests a
 * list of episode archive entries under data.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace com.zenmeno.prinono.Model
{
	public class ArchivePodcastQuery
	{
		public string operationName { get; set; }

		public Variables variables { get; set; }

		public string query { get; set; }
	}

	public class Variables
	{
		public string programId { get; set; }

		public int limit { get; set; }

		/// <summary>
		/// Serialized under the hyphenated name, which a C# property name cannot carry.
		/// </summary>
		[JsonProperty ( "summary-size" )]
		public int summarysize { get; set; }
		/// <summary>
		/// Defaults to 0, so an unset skip starts at the first entry.
		/// </summary>
		public int skip { get; set; } = 0;


		public string from { get; set; }

		public string to { get; set; }
	}


	public class ArchivePodcastResult
	{
		public Data data { get; set; }

	}

	public class Data
	{
		public List<EpisodeArchive> episodeArchive { get; set; }
	}

	public class EpisodeArchive
	{
		public string uuid { get; set; }

		public string date { get; set; }

		public String summary { get; set; }

		public String downloadLink { get; set; }

		public String slug { get; set; }

		public String title { get; set; }

		public String multimediaSrc { get; set; }
	}
}
