// Stand-in for the Google2u plug-in (namespace Google2u), which exports Google Sheets into Unity:
// the sheet interfaces the game calls (IGoogle2uDB, IGoogle2uRow) and one component,
// Google2uCsvSheet, that reads a sheet from a CSV TextAsset. Own code written from the game's
// callers (DialogGen.cs, CharacterInfo.cs).

using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Google2u
{
	/// <summary>A sheet: rows found by the name in their first column.</summary>
	public interface IGoogle2uDB
	{
		/// <summary>The row with this name, or null when the sheet has no such row.</summary>
		IGoogle2uRow GetGenRow(string rowName);
	}

	/// <summary>One row of a sheet: its cells found by column name.</summary>
	public interface IGoogle2uRow
	{
		/// <summary>
		/// The cell's values as a list. The same list is returned on every call, so a change made
		/// to it is seen by later calls (DialogGen overwrites an "X" cell with an empty string in
		/// place). A column the sheet does not have gives an empty list.
		/// </summary>
		List<string> GetStringList(string colName);
	}

	/// <summary>
	/// A sheet read from a CSV file: the first line holds the column names (its first cell, the
	/// label of the row-name column, is not used), every later line is a row whose first cell is
	/// the row's name. Fields follow RFC 4180: a field in double quotes may hold commas, line
	/// breaks and doubled quotes ("" for one "); CRLF and LF line ends are both accepted.
	///
	/// A cell's string list: an empty cell is an empty list and a cell with text is a list of that
	/// one string, the whole cell (line breaks kept). DialogGen reads only element [0] and counts
	/// Set_1, Set_2, ... until the first empty list, so an empty cell ends a row's columns (the
	/// sheet writes "X" to keep a blank place); dialog lines may hold commas and line breaks, so
	/// the cell is not split.
	///
	/// Names are matched exactly after trimming surrounding white space; when two rows (or two
	/// columns) have the same name, the first one is used. The CSV is read on the first lookup
	/// and again whenever csv or its text changes.
	/// </summary>
	public class Google2uCsvSheet : MonoBehaviour, IGoogle2uDB
	{
		public TextAsset csv;

		TextAsset _parsedAsset;
		string _parsedText;
		Dictionary<string, Row> _rows;

		public IGoogle2uRow GetGenRow(string rowName)
		{
			EnsureParsed();
			if (rowName == null)
			{
				return null;
			}
			Row row;
			return _rows.TryGetValue(rowName.Trim(), out row) ? row : null;
		}

		void EnsureParsed()
		{
			string text = csv != null ? csv.text : null;
			if (_rows != null && ReferenceEquals(_parsedAsset, csv) && ReferenceEquals(_parsedText, text))
			{
				return;
			}
			_parsedAsset = csv;
			_parsedText = text;
			_rows = new Dictionary<string, Row>();

			List<List<string>> records = ParseCsv(text ?? string.Empty);
			if (records.Count == 0)
			{
				return;
			}
			List<string> header = records[0];
			for (int r = 1; r < records.Count; r++)
			{
				List<string> record = records[r];
				string name = record.Count > 0 ? record[0].Trim() : string.Empty;
				if (name.Length == 0 || _rows.ContainsKey(name))
				{
					continue;
				}
				var row = new Row();
				for (int c = 1; c < header.Count; c++)
				{
					string column = header[c].Trim();
					if (column.Length == 0 || row.Cells.ContainsKey(column))
					{
						continue;
					}
					var values = new List<string>();
					string cell = c < record.Count ? record[c] : string.Empty;
					if (cell.Length > 0)
					{
						values.Add(cell);
					}
					row.Cells.Add(column, values);
				}
				_rows.Add(name, row);
			}
		}

		/// <summary>Splits CSV text into records of fields; blank lines are skipped.</summary>
		static List<List<string>> ParseCsv(string text)
		{
			var records = new List<List<string>>();
			var record = new List<string>();
			var field = new StringBuilder();
			bool inQuotes = false;
			bool fieldStarted = false;
			int i = 0;
			// A leading byte order mark is not part of the first name.
			if (text.Length > 0 && text[0] == '\uFEFF')
			{
				i = 1;
			}
			for (; i < text.Length; i++)
			{
				char ch = text[i];
				if (inQuotes)
				{
					if (ch == '"')
					{
						if (i + 1 < text.Length && text[i + 1] == '"')
						{
							field.Append('"');
							i++;
						}
						else
						{
							inQuotes = false;
						}
					}
					else
					{
						field.Append(ch);
					}
					continue;
				}
				switch (ch)
				{
					case '"':
						inQuotes = true;
						fieldStarted = true;
						break;
					case ',':
						record.Add(field.ToString());
						field.Clear();
						fieldStarted = true;
						break;
					case '\r':
					case '\n':
						if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
						{
							i++;
						}
						EndRecord(records, ref record, field, ref fieldStarted);
						break;
					default:
						field.Append(ch);
						fieldStarted = true;
						break;
				}
			}
			EndRecord(records, ref record, field, ref fieldStarted);
			return records;
		}

		static void EndRecord(List<List<string>> records, ref List<string> record, StringBuilder field, ref bool fieldStarted)
		{
			if (fieldStarted || record.Count > 0)
			{
				record.Add(field.ToString());
				records.Add(record);
			}
			record = new List<string>();
			field.Clear();
			fieldStarted = false;
		}

		sealed class Row : IGoogle2uRow
		{
			public readonly Dictionary<string, List<string>> Cells = new Dictionary<string, List<string>>();

			public List<string> GetStringList(string colName)
			{
				List<string> values;
				if (colName != null && Cells.TryGetValue(colName.Trim(), out values))
				{
					return values;
				}
				return new List<string>();
			}
		}
	}
}
