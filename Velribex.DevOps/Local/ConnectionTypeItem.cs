/*
 * Pairs connection types with display names for selection lists.
 */
using System.Collections.Generic;
using Velribex.DevOps.Local.Enums;

namespace Velribex.DevOps.Local;

public class ConnectionTypeItem
{
	public ConnectionType Value { get; set; }

	public string Name { get; set; }

	public static IEnumerable<ConnectionTypeItem> Defaults
	{
		get
		{
			// Builds a new list on each call, and only two of the four ConnectionType values are
			// offered.
			return new List<ConnectionTypeItem>()
			{
				new ConnectionTypeItem() { Name = "Microsoft Sql Server", Value = ConnectionType.Microsoft_Sql_Server},
				new ConnectionTypeItem() { Name = "MySql Server", Value = ConnectionType.MySql},
			};
		}
	}
}
