/*
 * Turns dialog script text into a list of typed lines. ParseLines splits the text on newlines and
 * classifies each line by the first marker it contains. It then appends one DialogScriptLine per
 * input line to parsedScript, replacing any earlier result. The character field holds a speaker
 * name, choice number or flag keyword, and the text field holds the payload.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogScript : MonoBehaviour
{
		[HideInInspector]
		public List<DialogScriptLine> parsedScript = new List<DialogScriptLine>();
		[HideInInspector]
		public string scriptText = string.Empty;

		public void ParseLines (string s)
		{
				string[] splitByNewLine = s.Split ('\n');
				// Clearing first means a repeated call replaces the previous parse rather than
				// adding to it.
				parsedScript.Clear ();

				foreach (string l in splitByNewLine) {
						DialogScriptLine nu = new DialogScriptLine ();

						//Dialog state
						if (l.Contains (": ") == true) {
								// The checks run in order, so a line containing ": " counts as
								// dialog even if it also holds a choice or keyword marker.
								nu.type = DialogScriptLine.Type.dialog;
								string[] cname = l.Split (':') [0].Split (' ');

								foreach (string s2 in cname) {
										if (s2.Length == 0)
												continue;
										// Each word of the speaker name keeps its first character
										// and lowercases the rest, so "JOHN SMITH: Hi" gives "John
										// Smith" once the trailing space is trimmed.
										nu.character = nu.character + s2.Substring (0, 1) + s2.Substring (1).ToLower () + " ";
								}

								nu.character = nu.character.Trim ();
								nu.text = l.Split (':') [1].Trim ();
								parsedScript.Add (nu);
						}

						//Option states
						else if (l.Contains ("1)") == true || l.Contains ("2)") == true || l.Contains ("3)") == true || l.Contains ("4)") == true) {
								nu.type = DialogScriptLine.Type.choice;
								// For "2) Leave", character becomes "2" and text becomes "Leave".
								nu.character = l.Split (')') [0].Trim ();
								nu.text = l.Split (')') [1].Trim ();
								parsedScript.Add (nu);
						}

						//JUMP/GOTO states
						else if (l.Contains ("JUMP TO-") == true) {
								nu.type = DialogScriptLine.Type.jumpto;
								nu.text = l.Split ('-') [1].Trim ();
								parsedScript.Add (nu);
						}
						else if (l.Contains ("JUMP IN-") == true) {
								nu.type = DialogScriptLine.Type.jumpin;
								nu.text = l.Split ('-') [1].Trim ();
								parsedScript.Add (nu);
						}

						//Flag states
						else if (l.Contains ("REMEMBER-") == true) {
								nu.type = DialogScriptLine.Type.setflag;
								nu.text = l.Split ('-') [1].Trim ();
								parsedScript.Add (nu);
						}
						else if (l.Contains ("IF-") == true || l.Contains ("ELSE-") == true) {
								nu.type = DialogScriptLine.Type.checkflag;
								// Character records which keyword matched, so "IF-met" gives
								// character "IF" and text "met".
								nu.character = l.Split ('-') [0].Trim ();
								nu.text = l.Split ('-') [1].Trim ();
								parsedScript.Add (nu);
						}

						//Misc states
						else if (l.Contains ("IDLE-") == true) {
								nu.type = DialogScriptLine.Type.idle;
								parsedScript.Add (nu);
						}
						else if (l.Contains ("PHOTO-") == true) {
								nu.type = DialogScriptLine.Type.photo;
								nu.text = l.Split ('-') [1].Trim ();
								parsedScript.Add (nu);
						}
						else if (l.Contains ("CORRECT-") == true) {
								nu.type = DialogScriptLine.Type.correct;
								parsedScript.Add (nu);
						}
						//Empty state
						else {
								// Blank and unrecognised lines still add an entry, so list
								// positions match input line positions.
								nu.text = string.Empty;
								parsedScript.Add (nu);
						}
				}
		}
}
