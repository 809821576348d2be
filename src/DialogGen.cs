using UnityEngine;
using System.Collections.Generic;
using Google2u;
using VelveZo.NightScript;



public class DialogGen : MonoBehaviour
{
	//Public Variables
	public static string CharacterName;
	
	//Private Variables
	private Script script;					// reference to Dialogue Script
	private IGoogle2uDB sdb;				// iReference to Dialogue SDB
	private IGoogle2uRow _set;				// row Set_1, Set_2, etc.
	private IGoogle2uRow _jumps;			// row Jump_1, Jump_2, etc.
	private IGoogle2uRow _setFlags;			// row SetFlag_1, SetFlag_2, etc.

	private GraphNode currentNode;			// stores recently created node
	private int rowTracker;					// tells which row of _SET are being read at the moment

	//Storage Lists
	private List<string> Responses = new List<string>();			// stores each individual response string of the row
	private List<List<string>> Jumps = new List<List<string>>();	// stores each set of Jump strings

	private List<string> SetFlags = new List<string>();				// stores each individual SetFlag string of the row
	private List<string> Choices = new List<string>();				// stores each individual Choice string of the row

	//Node Spacing Variables
	private Vector2 nextPos = new Vector2();		// stores the next position of new nodes
	private Vector2 lastPos = new Vector2();		// stores last created node's position

	//Node Reference Lists
	private List<List<GraphNode>> resNodes = new List<List<GraphNode>>();			// stores each response node
	private List<List<GraphNode>> choNodes = new List<List<GraphNode>>();			// stores each check node
	private List<List<GraphNode>> setFlagNodes = new List<List<GraphNode>>();		// stores each flagset node



	//Creates the dialogue graph from the database
	public void CreateScript()
	{
		//Define Shortcut Variables
		script = this.gameObject.GetComponent<Script>();
		// Only the first IGoogle2uDB component on this object is read; any others are ignored.
		sdb = this.gameObject.GetComponents<IGoogle2uDB>()[0];

		// The QueueNode, QueueChoiceAndWait, SetFlag and GetFlag command nodes and the If nodes of
		// earlier builds are removed here.
		ClearScript(script);		// Clears the ONLY work we've written

		//clear reference lists for multi-row build up
		resNodes.Clear();
		Jumps.Clear();
		choNodes.Clear();
		// choNodes row 0 is taken by the entry node, so the choice nodes for data row n sit at
		// choNodes[n] and match rowTracker in CreateChoiceNode.
		choNodes.Add( new List<GraphNode>() );		// first row of check nodes holds the entry node
		choNodes[0].Add( script.entryNode );
		setFlagNodes.Clear();

		// CreateCheckFlagNode wires into currentNode, so nothing from an earlier build may be left
		// in it.
		currentNode = null;			// clears currentNode; no threat of node carrying over into NConnect calls

		lastPos = script.entryNode.position;		// assigns lastPos as the start node position
		nextPos.Set( 300, 100 );					// define nextPos

		GenerateScript();							// builds nodes

		GenerateResponseConnections();				// connects last node to Choice nodes
		GenerateChoiceConnections();				// connects Choice nodes to Responses based on Jumps
		GenerateSetFlagConnections();				// connects flag nodes back to Choice nodes
	}

	//Uses database rows to generate Responses and Choices
	public void GenerateScript()
	{
		rowTracker = 1;		// rowTracker is used for GenerateResponseConnections

		while( sdb.GetGenRow("Response_" + rowTracker) != null )			// while there are Response rows,
		{
			GetResponses(rowTracker);										// store all valid strings from the row

			GenerateResponses();											// create Response nodes for each string

			GetJumps(rowTracker);											// store all valid jumps so GenerateChoiceConnections
			
			// A Response row that has no Choice row adds empty rows to choNodes and setFlagNodes, so
			// later rows stay in step with rowTracker.
			if( sdb.GetGenRow("Choice_" + rowTracker) != null )	// IF THERE IS A CHOICE ROW
			{
				GetChoices(rowTracker);										// store all valid Choices

				GenerateChoices();											// create Choice nodes

				GetSetFlags(rowTracker);									// store all valid setflags
				
				GenerateSetFlags();											// create setflag nodes
			}
			else { choNodes.Add( new List<GraphNode>() ); setFlagNodes.Add( new List<GraphNode>() ); }

			rowTracker++;
		}
	}

	//Reads Dialogue SDB for values in Set_1, Set_2, etc
	public void GetResponses(int i)
	{
		Responses.Clear();							// cleans out the list to prepare for writing new entries

		resNodes.Add( new List<GraphNode>() );		// adds a new List in the current list slot

		_set = sdb.GetGenRow("Response_" + i);							// copies the row of attributes into _set

		// Columns are read from Set_1 upward until the first empty list or the missing column after
		// the last, so a gap ends the row. A blank cell has to be written as "X" to keep the columns
		// after it.
		for( int a = 1; _set.GetStringList("Set_" + a)?.Count > 0; a++ )	// counts how many Set_'s there are
		{
			// The "X" is swapped for an empty string in the row data itself, and later code treats
			// empty messages and keys as placeholders that get no links.
			if( _set.GetStringList("Set_" + a)[0] == "X" )				// if the Set is "X", as agreed upon in GoogleSDB
			{
				_set.GetStringList("Set_" + a)[0] = string.Empty;		// overwrite that Set as an empty string so dialogue commands avoid printing the "X"
			}

			Responses.Add( _set.GetStringList("Set_" + a)[0] );			// adds the string value to the list
		}
	}

	//Reads Dialogue SDB for values in Jump_1, Jump_2, etc
	public void GetJumps(int i)
	{
		Jumps.Add( new List<string>() );						// adds a new List of strings to Jumps

		_jumps = sdb.GetGenRow("Jump_" + i);					// streamlines access to the jump row of attributes

		// The loop runs as many times as the current Response row has Set_ columns, so the Jump
		// row needs at least that many columns. It uses _set, so it must run after GetResponses.
		for( int a = 1; _set.GetStringList("Set_" + a)?.Count > 0; a++ )	// counts how many Set_'s there are
		{
			Jumps[i - 1].Add( _jumps.GetStringList("Set_" + a)[0] );	// adds string to the Jumps so we can use the Jump data on Choice nodes
		}
	}

	//Reads Dialogue SDB for values in Choice_1, Choice_2, etc
	public void GetChoices(int i)
	{
		_set = sdb.GetGenRow("Choice_" + i);						// name uses "Decoupled Terms”
		choNodes.Add( new List<GraphNode>() );						// adds a new List to the check nodes list

		Choices.Clear();											// clears out the list for new entries

		for( int a = 1; _set.GetStringList("Set_" + a) != null && _set.GetStringList("Set_" + a).Count > 0 ; a++ )		// counts how many Set_'s there are
		{
			if( _set.GetStringList("Set_" + a)[0] == "X" )			// if the Set is "X", as agreed upon in GoogleSDB
			{
				_set.GetStringList("Set_" + a)[0] = string.Empty;	// overwrite that Set as an empty string so dialogue commands avoid printing the "X"
			}
			Choices.Add( _set.GetStringList("Set_" + a)[0] );		// adds the string value to the list
		}
	}

	//Reads Dialogue SDB for values in SetFlag_1, SetFlag_2, etc
	public void GetSetFlags(int i)
	{
		SetFlags.Clear();											// cleans out the list to prepare for writing new entries

		setFlagNodes.Add( new List<GraphNode>() );					// adds a new List in the current list slot

		_set = sdb.GetGenRow("SetFlag_" + i);							// copies the row of attributes into _set

		for( int a = 1; _set.GetStringList("Set_" + a)?.Count > 0; a++ )	// counts how many Set_'s there are
		{
			if( _set.GetStringList("Set_" + a)[0] == "X" )				// if the Set is "X", as agreed upon in GoogleSDB
			{
				_set.GetStringList("Set_" + a)[0] = string.Empty;		// overwrite that Set as an empty string so dialogue commands avoid printing the "X"
			}

			SetFlags.Add( _set.GetStringList("Set_" + a)[0] );			// adds the string value to the list
		}
	}

	//Creates Previously Defined Response Nodes
	public void GenerateResponses()
	{
		for( int a = 0; a < Responses.Count; a++ )						// goes through all loaded Responses
		{
			CreateResponseNode( 
			                   script,
			                   Responses[a]
			                   );				// creates response nodes for each response
			
			if( a != Responses.Count - 1 )								// if a is not the last response node
			{
				nextPos.Set(											// make the next position equal in x,
				            lastPos.x,									// and only alter y
				            nextPos.y
				            );
			}
		}
	}

	//Creates Previously Defined Choice Nodes
	public void GenerateChoices()
	{
		// Choices are used three at a time as left, right and top, so the count must be a multiple
		// of three or the indexing will run past the end.
		while( Choices.Count > 0 )										// for each loaded choice [left, right, top]
		{
			CreateChoiceNode( 
			                 script,
			                 Choices[0],
			                 Choices[1],
			                 Choices[2]
			                 );				// create a choice node based on the set
			
			Choices.RemoveRange(0, 3);

			if( Choices.Count != 0 )									// only changes position if there exists a future check node
			{
				nextPos.Set(											// make the next position equal in x,
				            lastPos.x,									// and only alter y
				            nextPos.y 
				            );
			}

		}
	}

	//Creates Previously Defined SetFlag Nodes
	public void GenerateSetFlags()
	{
		for( int a = 0; a < SetFlags.Count; a++ )				// for each loaded SetFlag choice
		{
			// Empty keys make no node; a null keeps the row's later flags on their own columns.
			if( SetFlags[a] != string.Empty )					// only runs code if the string is not empty
			{
				CreateSetFlagNode( script, SetFlags[a] );		// creates them appropriately
				
				nextPos.Set(									// make the next position equal in x,
				            lastPos.x,							// and only alter y
				            nextPos.y 
				            );
			}
			else setFlagNodes[rowTracker - 1].Add( null );
		}
	}

	//Creates the connections for Response Node Lists
	public void GenerateResponseConnections() 
	{
		for( int a = 0; a < resNodes.Count; a++ )						// iterates through rows
		{
			if( choNodes[a].Count == 0 ) continue;						// no choice node leads into this row

			
			for( int b = 0; b < resNodes[a].Count; b++ )				// iterates through every response in row
			{
				// Row 0 has no choice node of its own, so its responses all link to the entry
				// node's Next port.
				if( a > 0 ) 											// if response is after first response
				{

					// FOR ALL BUT LAST Response
					ScriptCommandNodeContent scn = resNodes[a][b].content as ScriptCommandNodeContent;	// assigns node's content to a cast variable
					StringParameter sp = scn.command.GetParameter("message") as StringParameter;		// assign its stringparam to eval value
					
					// Responses 0 to 2 of a row go to ports 6 to 8 of that row's first choice
					// node; from index 3 on they go to ports 6 onward of the second choice node (b
					// + 3). Responses blanked from "X" get no link.
					if( b < 3 && sp.stringValue != string.Empty ) 			// if another choicenode needs to be created, 
					{
						// connect previous response to first choice node,

						resNodes[a][b].GetPort("Last").AddConnection( choNodes[a][0].GetPort( b + 6 ) );
						// connect it to the correct CN Flag Port
					}
					else if(sp.stringValue != string.Empty)				// otherwise if the current node in the row is valid as well,
					{
						// connect the response node to the check node
						resNodes[a][b].GetPort("Last").AddConnection( choNodes[a][1].GetPort( b + 3 ) );
						// connect it to the correct CN Flag Port
					}
					else												// otherwise, ignore the node
					{
						
					}
					
				}
				else													// FOR FIRST Response
				{
					// connect the response node to the checknode
					resNodes[a][b].GetPort("Last").AddConnection( choNodes[a][0].GetPort("Next") );
				}

			}
			
		}
	}

	//Creates the Connections for choice nodes based on jumps and trued flags
	public void GenerateChoiceConnections() 
	{
		// choNodes row i belongs to data row i, while resNodes and Jumps are 0-based, which is why
		// they are read at i - 1.
		for( int i = 1; i < choNodes.Count; i++ )				// iterates through rows starting at the second row [first jumps are empty]
		{
			for( int a = 0; a < resNodes[i - 1].Count; a++ )	// uses response node count for checks to know how many pieces of branched dialogue there are
			{
				
				if( Jumps[i - 1][a] == "X" ) 					// if the jump is "X" [aka 1., X, X]
				{
					// connect the choice node to the response's next port
					
					if( choNodes[i].Count > 0 )					// a row without a Choice row ends here
						choNodes[i][0].GetPort("Last").AddConnection( resNodes[i - 1][a].GetPort("Next") );
					
					// goal here is that if.last points to response[1].next
				}
				else 											// if there are valid values for the jump
				{
					// get jump values
					int row = 0,
						col = 0;

					char[] delimVals = { '.', '~' };					// define what characters should be used as delimiters [removed from the string values]
					string[] jumpVals = Jumps[i - 1][a].Split(delimVals, System.StringSplitOptions.RemoveEmptyEntries);	// get the values in 1. VAR ~ VAR

					int temp;
					// A piece that does not parse leaves row or col at 0, so the jump falls back
					// to choNodes[0][0], the entry node in row 0.
					if( int.TryParse( jumpVals[0], out temp ) )			// if the value in the jump is a valid integer
					{
						row = temp;										// use that value instead
					}

					if( int.TryParse( jumpVals[1], out temp ) )			// if the value in the jump is a valid integer
					{
						col = temp - 1;									// use that value instead
					}

					// With a flag present, the If node is put one node-width left of the target
					// and the GetFlag node three widths left, both at the target's y; the If
					// node's true branch leads to the target and its false branch to the row's
					// first choice node.
					if( jumpVals.Length > 2 )							// if there is a node that needs to check for a previous flag
					{
						nextPos.Set( 
			            choNodes[row][col].position.x - choNodes[row][col].content.nodeSize.x * 1f, 
			            				 choNodes[row][col].position.y);	// set if node one spot behind original check node

		                CreateIfNode(script);					// create the if node, moves along positions

						// script if.last = choNodes[row][col].last
						choNodes[row][col].GetPort("Last")		
							.AddConnection( currentNode.GetPort("NextIfTrue") );
						
						// script choNodes[row][0].last = if.false
						choNodes[row][0].GetPort("Last")
							.AddConnection( currentNode.GetPort("NextIfFalse") );

						// script if.last = resNodes[i - 1][a].next
						currentNode.GetPort("Last")
							.AddConnection( resNodes[i - 1][a].GetPort("Next") );

						nextPos.Set( 
			            choNodes[row][col].position.x - choNodes[row][col].content.nodeSize.x * 3f, 
			            choNodes[row][col].position.y);					// sets getFlag node 2 spots behind, on the same spot as the original check node

						// This must come right after CreateIfNode, because CreateCheckFlagNode
						// wires the Return port into currentNode's Input and expects that to be
						// the If node.
						CreateCheckFlagNode(script, jumpVals[2]);		// creates a custom variable and node to reference it
					}
					else // OTHERWISE, RUN NORMALLY
					{
						// compact code from earlier, description looks like:
						// take the chosen node at [row, column] 
						// and make it lead into the appropriate response node based on
						// i
						choNodes[row][col].GetPort("Last")
							.AddConnection( resNodes[i - 1][a].GetPort("Next") );
					}
				}
				
			}
		}
	}

	//Creates the connections for setFlag Node lists
	public void GenerateSetFlagConnections() 
	{

		for( int a = 0; a < setFlagNodes.Count; a++ )			// iterates through rows
		{
			for( int b = 0; b < setFlagNodes[a].Count; b++ )	// iterates through every response in row
			{
				if( setFlagNodes[a][b] == null ) continue;		// an empty key's column
				// FOR ALL BUT LAST Response
				ScriptCommandNodeContent scn = setFlagNodes[a][b].content as ScriptCommandNodeContent;	// assigns node's content to a cast variable
				StringParameter sp = scn.command.GetParameter("key") as StringParameter;				// assign its stringparam to eval value

				// Same port rule as responses, but setFlagNodes row a feeds choNodes row a + 1,
				// because choNodes row 0 holds only the entry node.
				if( b < 3 && sp.stringValue != string.Empty ) 			// if another choicenode needs to be created, 
				{
					// connect this response to first choice node,
					setFlagNodes[a][b].GetPort("Last")
							.AddConnection( choNodes[a + 1][0].GetPort( b + 6 ) );
					// connect it to the correct CN Flag Port
				}
				else if( sp.stringValue != string.Empty )				// otherwise if the current node in the row is valid as well,
				{
					// connect the setFlag node to the validate check node
					setFlagNodes[a][b].GetPort("Last")
							.AddConnection( choNodes[a + 1][1].GetPort( b + 3 ) );
					// connect it to the correct CN Flag Port
				}
				else											// OTHERWISE
				{
					// Ignore, done for cleanness’ sake
				}
				
			}
		}
	}



	public void CreateResponseNode( Script s, string message )
	{
		ScriptCommandNodeContent qn = new ScriptCommandNodeContent();
		qn.InitWithCommand("QueueNode", s.serializedObjects);

		// cast the variable back, so we can access it's properties.
		var paramMsg = qn.command.GetParameter("message") as StringParameter;
		paramMsg.stringValue = message;
		
		var paramChar = qn.command.GetParameter("character") as StringParameter;
		paramChar.stringValue = CharacterName;
		(qn.command.GetParameter("thread") as StringParameter).stringValue = CharacterName;

		GraphNode node = new GraphNode(s.graph, qn);
		node.position = nextPos;

		lastPos = nextPos;
		// Each new node moves right by its width plus 125 and down by its height plus 75. The
		// Generate loops then put x back to lastPos.x, so nodes in a run stack straight down.
		nextPos.Set( lastPos.x + qn.nodeSize.x + 125f, lastPos.y + qn.nodeSize.y + 75f );

		currentNode = node;
		// The row index comes from rowTracker, so this is only valid while GenerateScript is
		// running.
		resNodes[rowTracker - 1].Add(currentNode);

		s.graph.AddNode(node);	
		s.graph.Serialize();

	}

	public void CreateChoiceNode( Script s, string left, string right, string top)
	{
		ScriptCommandNodeContent cn = new ScriptCommandNodeContent();
		cn.InitWithCommand("QueueChoiceAndWait", s.serializedObjects);

		var paramThread = cn.command.GetParameter("thread") as StringParameter;
		paramThread.stringValue = CharacterName;

		GraphNode node = new GraphNode(s.graph, cn);
		node.position = nextPos;

		lastPos = nextPos;
		nextPos.Set( lastPos.x + cn.nodeSize.x + 125f, lastPos.y + cn.nodeSize.y + 75f );

		currentNode = node;
		// Here rowTracker is not shifted by one, because choNodes row 0 holds the entry node.
		choNodes[rowTracker].Add(currentNode);

		var paramChoice1 = cn.command.GetParameter("choice1") as StringParameter;
		paramChoice1.stringValue = left;

		var paramChoice2 = cn.command.GetParameter("choice2") as StringParameter;
		paramChoice2.stringValue = right;

		var paramChoice3 = cn.command.GetParameter("choice3") as StringParameter;
		paramChoice3.stringValue = top;

		s.graph.AddNode(node);	
		s.graph.Serialize();
	}

	public void CreateSetFlagNode( Script s, string key )
	{
		ScriptCommandNodeContent sfn = new ScriptCommandNodeContent();
		sfn.InitWithCommand("SetFlag", s.serializedObjects);

		// Flag keys are prefixed with the character name, so two characters with the same flag
		// name keep separate variables. CreateCheckFlagNode builds the key the same way, so the
		// two match up.
		key = CharacterName + "-" + key;
		
		// A missing key makes a new bool variable, so repeated builds reuse a key that already
		// exists.
		if( GlobalVariableManager.main[key] == null )
		{
			GlobalVariableManager.main.AddVariable(key, typeof(bool));
			// creates flag variable if it doesn't exist
		}

		StringParameter param = sfn.command.GetParameter("key") as StringParameter;
		param.stringValue = key;
		
		GraphNode node = new GraphNode(s.graph, sfn);
		node.position = nextPos;
		
		lastPos = nextPos;
		nextPos.Set( lastPos.x + sfn.nodeSize.x + 125f, lastPos.y + sfn.nodeSize.y + 75f );
		
		currentNode = node;
		setFlagNodes[rowTracker - 1].Add(currentNode);
		
		s.graph.AddNode(node);
		s.graph.Serialize();
	}

	public void CreateCheckFlagNode( Script s, string key )
	{
		ScriptCommandNodeContent gf = new ScriptCommandNodeContent();
		gf.InitWithCommand("GetFlag", s.serializedObjects);

		key = CharacterName + "-" + key;
		
		if( GlobalVariableManager.main[key] == null )
		{
			GlobalVariableManager.main.AddVariable(key, typeof(bool));
			// creates flag variable if it doesn't exist
		}

		
		StringParameter param = gf.command.GetParameter("key") as StringParameter;
		param.stringValue = key;
		
		GraphNode node = new GraphNode(s.graph, gf);
		node.position = nextPos;

		lastPos = nextPos;
		nextPos.Set( lastPos.x + gf.nodeSize.x + 125f, lastPos.y + gf.nodeSize.y + 75f );

		// used for the if node
		s.graph.AddNode(node);

		currentNode.GetPort("Input")
			.AddConnection( node.GetPort("Return") );

		currentNode = node;

		s.graph.Serialize();
	}

	public void CreateIfNode( Script s )
	{
		IfNodeContent ifn = new IfNodeContent();

		GraphNode node = new GraphNode(s.graph, ifn);
		node.position = nextPos;
		
		lastPos = nextPos;
		nextPos.Set( lastPos.x + ifn.nodeSize.x + 125f, lastPos.y + ifn.nodeSize.y + 75f );
		
		currentNode = node;
		s.graph.AddNode(node);
		s.graph.Serialize();
	}

	private void ClearScript(Script s)
	{
		List<GraphNode> deletes = new List<GraphNode>();
		
		foreach (GraphNode gn in s.graph)
		{
			if( gn.content.GetType() == typeof( ScriptCommandNodeContent ) )
			{
				ScriptCommandNodeContent scn = (gn.content as ScriptCommandNodeContent);
				if( scn.commandName == "QueueNode" || 
				   scn.commandName == "QueueChoiceAndWait" ||
				   scn.commandName == "SetFlag" ||
				   scn.commandName == "GetFlag")
				{
					deletes.Add(gn);
				}
			}
			else if( gn.content.GetType() == typeof( IfNodeContent ) ) deletes.Add(gn);
			
		}
		
		// Nodes are gathered first and deleted after the loop, so the graph is never changed while
		// it is being enumerated.
		foreach (GraphNode gn in deletes)
		{
			s.graph.RemoveNode(gn);
		}
	}
}
