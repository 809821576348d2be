using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public static class Utilities {
	public static string TimeSince(System.DateTime time) {
		System.TimeSpan span = System.DateTime.Now.Subtract(time);
		// Under 10 seconds shows "Just now"; from 10 to 59 seconds the seconds are floored, so
		// 42.7 shows "42 seconds ago".
		if (span.TotalSeconds < 10) { return "Just now"; }
		if (span.TotalMinutes < 1) { return string.Format("{0} seconds ago", System.Math.Floor(span.TotalSeconds)); }
		// Exactly one whole unit uses the singular, so 1.9 minutes shows "1 minute ago".
		if (System.Math.Floor(span.TotalMinutes) == 1) { return string.Format("{0} minute ago", System.Math.Floor(span.TotalMinutes)); }
		if (span.TotalHours < 1) { return string.Format("{0} minutes ago", System.Math.Floor(span.TotalMinutes)); }
		if (System.Math.Floor(span.TotalHours) == 1) { return string.Format("{0} hour ago", System.Math.Floor(span.TotalHours)); }
		if (span.TotalDays < 1) { return string.Format("{0} hours ago", System.Math.Floor(span.TotalHours)); }
		if (System.Math.Floor(span.TotalDays) == 1) { return string.Format("{0} day ago", System.Math.Floor(span.TotalDays)); }
		return string.Format("{0} days ago", System.Math.Floor(span.TotalDays));
	}


	//This grid represents relationship of letters to one another on a real typing grid
	static char[][] keyboardGrid = new char[][]{
		new char[]{'1','2','3','4','5','6','7','8','9','0','-'},
		new char[]{'q','w','e','r','t','y','u','i','o','p','['},
		new char[]{'a','s','d','f','g','h','j','k','l',';','"'},
		new char[]{'z','z','x','c','v','b','n','m',',','.','/'}
	};

	//Takes a character and returns its grid coordinates
	private static Vector2 GetCharCoords(char c, char[][] arr) {
		for (int i = 0; i < arr.Length; i++) {
			for (int j = 0; j < arr[i].Length; j++) {
				// Comparison is lowercase, so an uppercase letter finds its lowercase key; keys
				// not in the grid give (-1,-1).
				if (arr[i][j] == char.ToLower(c)) {
					return new Vector2(i, j);
				}
			}
		}

		Debug.Log("Could not find " + c);
		return new Vector2(-1, -1);
	}

	//Takes a Vector2 position and returns a nearby vector2
	//If somehow given an invalid position as input, this function also returns (-1,-1)
	private static Vector2 NearbyCoords(Vector2 pos, char[][] arr) {
		if (pos.x < 0 || pos.y < 0 || pos.x >= arr.Length || pos.y >= arr[(int)pos.x].Length) {
			Debug.Log("Invalid coords passed to NearbyCoords " + pos);
			return new Vector2(-1, -1);
		}

		// Roughly a quarter chance each for the row below, row above, right and left; when a move
		// falls off the grid the next option is tried.
		float rand = Random.value;

		if (rand <= 0.25f && pos.x + 1 < arr.Length && pos.y < arr[(int)pos.x + 1].Length) {
			return new Vector2(pos.x + 1, pos.y);

		} else if (rand <= 0.5f && pos.x - 1 >= 0 && pos.y < arr[(int)pos.x - 1].Length) {
			return new Vector2(pos.x - 1, pos.y);

		} else if (rand <= 0.75f && pos.y + 1 < arr[(int)pos.x].Length) {
			return new Vector2(pos.x, pos.y + 1);

		} else if (pos.y - 1 >= 0) {
			return new Vector2(pos.x, pos.y - 1);
		}
		return new Vector2(-1, -1);
	}

	public static IEnumerator TypeText(Text textObject, string text, bool allowMistakes = true) {
		// The "eMessage" placeholder is cleared so it is not erased character by character.
		if (textObject.text == "eMessage") {
			textObject.text = string.Empty;
		}
		float textProgress = textObject.text.Length;

		float speed = 40f;

		float origTextProgress = textProgress;
		// Up to 15 existing characters are deleted quickly, at 40 per second.
		while (textProgress > 0 && textProgress > origTextProgress - 15) {
			float newP = Mathf.MoveTowards(textProgress, 0, Time.deltaTime * speed);
			if ((int)newP < (int)textProgress) {
				AudioManager.main.DeleteOneCharacter();
			}
			textProgress = newP;
			textObject.text = textObject.text.Substring(0, (int)textProgress);
			yield return null;

		}
		speed = 5f;
		while (textProgress > 0) {
			// Whatever remains is then removed in 12-character chunks every 0.2 seconds, so 40
			// leftover characters take four steps.
			textProgress = Mathf.MoveTowards(textProgress, 0, 12f);

			AudioManager.main.DeleteOneCharacter();

			textObject.text = textObject.text.Substring(0, (int)textProgress);
			yield return new WaitForSeconds(0.2f);
		}

		int minWait = 0;


		//Looping character printout logic
		while (textProgress < text.Length) {
			//Mistake Simulator
			if (allowMistakes && Random.value >= 0.99f && minWait <= 0 && textProgress < text.Length - 6) {
				minWait = 30;
				//Random amount of random letters
				int randMistakeLength = Random.Range(5, 8);
				// Takes at most half of the remaining text, so with 12 left the mistake covers up
				// to 6 characters.
				string randomString = text.Substring((int)textProgress, Mathf.Min(randMistakeLength, (((text.Length - (int)textProgress) / 2))));

				//Do Mistakey Shit
				float rand = Random.value;
				int mistakeIndex = 0;

				//If the first random letter is a space, then skip that
				if (randomString[mistakeIndex] == ' ') {
					mistakeIndex += 1;
				}

				//30 % chance to mistype by not typing next letter
				if (rand < 0.3f) {
					randomString = randomString.Remove(mistakeIndex, 1);
				}
				//30 % chance to mistype by typing a wrong letter
				else if (rand < 0.6f) {
					Vector2 coords = GetCharCoords(randomString[mistakeIndex], keyboardGrid);
					Vector2 newCoords = NearbyCoords(coords, keyboardGrid);

					//Ensure can find key to type
					if (newCoords.x >= 0) {
						randomString = randomString.Insert(mistakeIndex, keyboardGrid[(int)newCoords.x][(int)newCoords.y].ToString());
					} else {
						//Take out next letter if can't
						randomString = randomString.Remove(mistakeIndex, 1);
						Debug.LogError("Error Text Failed. Random String: " + randomString);
					}
				}
				//40% chance to swap letters
				else {
					Vector2 coords = GetCharCoords(randomString[mistakeIndex], keyboardGrid);
					Vector2 newCoords = NearbyCoords(coords, keyboardGrid);

					//Ensure can find key to type, only replace next letter if can't
					if (newCoords.x >= 0) {
						// Remove with only an index truncates everything from that point, so the
						// swapped key ends the string.
						randomString = randomString.Remove(mistakeIndex).Insert(mistakeIndex, keyboardGrid[(int)newCoords.x][(int)newCoords.y].ToString());
					} else {
						randomString = randomString.Remove(mistakeIndex, 1);
						Debug.LogError("Error Text Failed. Random String: " + randomString);
					}
				}

				//New Progress of cascading error input
				float incorrectProgress = 0;
				//Start making error
				while (incorrectProgress < randomString.Length) {
					float newP = Mathf.MoveTowards(incorrectProgress, randomString.Length, Time.deltaTime * speed);
					if ((int)newP > (int)incorrectProgress) {
						speed = Random.Range(10f, 40f);
						AudioManager.main.TypeOneCharacter();
					}
					incorrectProgress = newP;
					// The wrong characters are shown after the real text typed so far, then erased
					// back again before typing resumes.
					textObject.text = text.Substring(0, (int)textProgress) + randomString.Substring(0, (int)incorrectProgress);
					yield return null;
				}
				
				yield return new WaitForSeconds(0.1f);
				speed = 40;
				//Delete to fix error
				while (incorrectProgress > 0) {
					float newP = Mathf.MoveTowards(incorrectProgress, 0, Time.deltaTime * speed);
					if ((int)newP < (int)incorrectProgress) {
						AudioManager.main.DeleteOneCharacter();
					}
					incorrectProgress = newP;
					textObject.text = text.Substring(0, (int)textProgress) + randomString.Substring(0, (int)incorrectProgress);
					yield return null;
				}
				
			}
			minWait = (int)Mathf.MoveTowards(minWait, 0, 1);

			//Otherwise, type out next character
			float newProgress = Mathf.MoveTowards(textProgress, text.Length, Time.deltaTime * speed);
			if ((int)newProgress > (int)textProgress) {
				// Each typed character draws a new speed of 10 to 40 per second, giving an uneven
				// rhythm.
				speed = Random.Range(10f, 40f);
				AudioManager.main.TypeOneCharacter();
			}
			textProgress = newProgress;
			textObject.text = text.Substring(0, (int)textProgress);

			yield return null;
		}
	}
}
