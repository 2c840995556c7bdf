/*
 * Parses an HTML directory listing into the set of entry names whose permission cell marks a
 * readable directory. Each table row needs a perms cell that matches DirectoryRegex and a
 * non-empty display-name cell other than "../". Names are HTML-decoded and have trailing slashes
 * removed, and duplicates collapse in the set. Any exception during parsing is logged and turns
 * the result into null.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using _Absorber.Core.Extensions.Logging;
using HtmlAgilityPack;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using JetBrains.Annotations;
using ZLogger;

namespace _Absorber.Infrastructure.Utility.WebUtils
{
	[AbsLog]
	public class HtmlServerDirectoryExtractor
	{
		[CanBeNull]
		public static HashSet<string> ExtractDirectories(string htmlString)
		{
			try
			{
				var directories = new HashSet<string>();
				var doc = new HtmlDocument();
				doc.LoadHtml(htmlString);

				var rows = doc.DocumentNode.SelectNodes("//tr");

				foreach (var row in rows)
				{
					var permCell = row.SelectSingleNode("td[@class='perms']")?.InnerText;

					if (permCell != null && DirectoryRegex.Match(permCell).Success)
					{
						var name = row.SelectSingleNode("td[@class='display-name']")?.InnerText;

						// The "../" check runs on the raw text, before decoding. For example,
						// "a&amp;b/" is stored as "a&b".
						if (!string.IsNullOrEmpty(name) && !name.Equals("../"))
						{
							name = WebUtility.HtmlDecode(name);
							directories.Add(name.TrimEnd('/'));
						}
					}
				}

				return directories;
			}
			catch (Exception e)
			{
				Logger.ZLogError($"{e}");
				return null;
			}
		}

		private static ILogger Logger => _loggerLazy.Value;
		/// <summary>
		/// Needs a leading "(d" followed by r in the first slot of each of the three permission
		/// triplets. "(drwxr-xr-x)" matches, but "(drwx------)" fails at the group triplet.
		/// </summary>
		private static readonly Regex DirectoryRegex = new(@"^\(dr..r..r..\)");
		private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<HtmlServerDirectoryExtractor>());

		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
		private static void OnRuntimeInitializeOnLoadMethod()
		{
			// This resets a logger left over from an earlier editor play session, just as the same
			// hook does in the other files.
			if (_loggerLazy.IsValueCreated)
			{
				_loggerLazy = new(() => ZLog.GetLogger<HtmlServerDirectoryExtractor>());
			}
		}
	}
}
