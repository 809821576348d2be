/*
 * Turns the parsed lines of the DialogScript component on this object into NightScript node
 * graphs, with one child Script object for each named section of the thread. CreateScript clears
 * earlier generated nodes, makes sure an "Opening" child exists, then passes each line with text
 * to ParseLine, which picks a builder by line type. The builders share a cursor: script is the
 * graph being written, previousNode and connectionText name the output port the next node links
 * from, and nextPos and lastPos lay nodes out. Choice, idle, if and photo lines move that cursor
 * to other nodes or child scripts, so lines must be processed in their parsed order.
 */
using VelveZo.NightScript;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DialogScriptGen : MonoBehaviour
{
    public string ThreadName;
    /// <summary>
    /// Graph that new nodes go into; jump-in and idle lines replace it, and JumpBackAfterIdle
    /// restores it.
    /// </summary>
    Script script;
    Script previousScript;

    DialogScript dialog;
    /// <summary>
    /// Last nodes of earlier choice branches; once two or more are recorded, the next first-slot
    /// choice node links from every one of them.
    /// </summary>
    List<GraphNode> currentBranches = new List<GraphNode>();
    /// <summary>
    /// Choice node made by the latest slot "1" line; slot "2" and "3" lines fill in its other
    /// choices.
    /// </summary>
    GraphNode currentChoiceNode;
    GraphNode currentIfNode;
    GraphNode currentPhotoNode;
    /// <summary>
    /// Node that the next created node links from, through its port named by connectionText.
    /// </summary>
    GraphNode previousNode;

    /// <summary>
    /// Node that the latest idle RunScript node was linked from, so the cursor can go back there
    /// when the idle section ends.
    /// </summary>
    GraphNode previousIdleNode;

    /// <summary>
    /// Output port name such as "Next", "Next_A", "NextIfTrue" or "Next_Incorrect"; builders set it
    /// to choose which exit the next node hangs from.
    /// </summary>
    string connectionText = "Next";
    /// <summary>
    /// Position for the next node; NodeGenerator copies it into lastPos and then moves it on.
    /// </summary>
    Vector2 nextPos = new Vector2();
    Vector2 lastPos = new Vector2();

    /// <summary>
    /// True while lines go into an idle child script; only choice, if and jump-in lines clear it,
    /// so dialog lines after an idle line stay in the idle child.
    /// </summary>
    bool inIdle = false;
    /// <summary>
    /// Numbers idle children within the current section; reset by jump-in lines.
    /// </summary>
    int idleCounter = 0;

    public void CreateScript(GameObject obj)
    {
        dialog = gameObject.GetComponent<DialogScript>();

        ResetChildObjects();
        // An existing Opening child is reused; otherwise one is made under obj with an entry node.
        if (transform.FindChild(ThreadName + "_Opening") == null)
        {
            CreateChildScriptObject(obj, "Opening");
        }

        // The first child of obj becomes the opening script, so obj must be non-null and its child
        // order matters.
        script = obj.transform.GetChild(0).GetComponent<Script>();

        ResetScriptInfo();

        foreach (DialogScriptLine d in dialog.parsedScript)
        {
            // A line with empty text is skipped whatever its type, so idle and correct lines need
            // some text even though their builders never read it.
            if (d.text != string.Empty)
            {
                ParseLine(d);
            }
        }
    }

    /// <summary>
    /// GetComponentsInChildren includes this object, so every Script here and below loses its
    /// generated nodes; the child objects themselves are kept and reused.
    /// </summary>
    void ResetChildObjects()
    {
        Script[] childScripts = GetComponentsInChildren<Script>();
        foreach (Script s in childScripts)
        {
            ClearScript(s);
        }
    }

    /// <summary>
    /// Points the cursor at the entry node of the current script, with the first node placed at
    /// (300, 100).
    /// </summary>
    void ResetScriptInfo()
    {
        previousNode = script.entryNode;
        connectionText = "Next";
        currentChoiceNode = null;
        lastPos = script.entryNode.position;
        nextPos.Set(300, 100);
        inIdle = false;
        idleCounter = 0;
    }

    void CreateChildScriptObject(GameObject obj, string name)
    {
        // Only when obj is non-null does the new object get a parent and a Script with an entry
        // node; otherwise it stays a bare root object.
        GameObject childScript = new GameObject(ThreadName + "_" + name);

        if (obj != null)
        {
            childScript.transform.parent = obj.transform;
            Script s = childScript.AddComponent<Script>();
            s.CreateEntryNode();
        }
    }

    void ParseLine(DialogScriptLine s)
    {
        switch (s.type)
        {
            case DialogScriptLine.Type.dialog:
                CreateDialog(s);
                break;
            case DialogScriptLine.Type.choice:
                CreateChoice(s);
                break;
            case DialogScriptLine.Type.jumpto:
                CreateJumpTo(s);
                break;
            case DialogScriptLine.Type.jumpin:
                CreateJumpIn(s);
                break;
            case DialogScriptLine.Type.setflag:
                CreateSetFlag(s);
                break;
            case DialogScriptLine.Type.checkflag:
                CreateIfNode(s);
                break;
            case DialogScriptLine.Type.idle:
                CreateIdle(s);
                break;
            case DialogScriptLine.Type.photo:
                CreatePhotoRequest(s);
                break;
            case DialogScriptLine.Type.correct:
                SwitchToCorrectPhoto(s);
                break;
        }
    }

    /// <summary>
    /// Adds a QueueNode command carrying the line's text, character and delay, linked from the
    /// current cursor port.
    /// </summary>
    void CreateDialog(DialogScriptLine dsl)
    {
        ScriptCommandNodeContent content = new ScriptCommandNodeContent();
        content.InitWithCommand("QueueNode", script.serializedObjects);

        StringParameter message = content.command.GetParameter("message") as StringParameter;
        message.stringValue = dsl.text;

        StringParameter thread = content.command.GetParameter("thread") as StringParameter;
        thread.stringValue = ThreadName;

        StringParameter character = content.command.GetParameter("character") as StringParameter;
        character.stringValue = dsl.character;

        NumberParameter delay = content.command.GetParameter("delay") as NumberParameter;
        delay.floatValue = dsl.delay;

        GraphNode currentNode = NodeGenerator(content);

        CreateDialogConnections(currentNode);

        // Reset so the line after this one continues straight from this node.
        connectionText = "Next";

        previousNode = currentNode;
    }

    void CreateChoice(DialogScriptLine dsl)
    {
        // A choice ends an idle section, returning to the node the idle RunScript node hangs from.
        if (inIdle)
        {
            JumpBackAfterIdle();
            inIdle = false;
        }

        ScriptCommandNodeContent content = new ScriptCommandNodeContent();
        //Create First Node
        if (dsl.character.Contains("1"))
        {
            // The character field holds the slot marker and is tested for "1" first, then "2",
            // then "3". Example: choice1, dialog X, choice2, dialog Y, choice3, dialog Z, choice1:
            // slot 2 records X, slot 3 records Y, and the new slot 1 records Z, so all three
            // branches join the new choice node.
            if (currentBranches.Count > 0 && previousNode != currentChoiceNode) currentBranches.Add(previousNode);
            content = new ScriptCommandNodeContent();
            content.InitWithCommand("QueueChoiceAndWait", script.serializedObjects);

            StringParameter thread = content.command.GetParameter("thread") as StringParameter;
            thread.stringValue = ThreadName;

            StringParameter dialogA = content.command.GetParameter("choice1") as StringParameter;
            dialogA.stringValue = dsl.text;

            GraphNode currentNode = NodeGenerator(content);
            currentChoiceNode = currentNode;

            CreateChoiceConnections(currentNode);

            previousNode = currentNode;
            // The next dialog links from this choice node's first exit.
            connectionText = "Next_A";
        }
        else if (dsl.character.Contains("2"))
        {
            //Create Second Node
            if (previousNode != currentChoiceNode) currentBranches.Add(previousNode);
            content = currentChoiceNode.content as ScriptCommandNodeContent;

            StringParameter dialogB = content.command.GetParameter("choice2") as StringParameter;
            dialogB.stringValue = dsl.text;

            connectionText = "Next_B";
            // Branch B starts right of the choice node and below lastPos, the last node placed on
            // branch A.
            nextPos.Set(content.nodeRef.position.x + content.nodeSize.x + 125, lastPos.y + content.nodeSize.y + 75);

            // Builders other than dialog link from previousNode, so it must be the choice node for
            // the new branch to start there.
            previousNode = currentChoiceNode;
        }

        else if (dsl.character.Contains("3"))
        {
            //Create Third Node
            if (previousNode != currentChoiceNode) currentBranches.Add(previousNode);
            content = currentChoiceNode.content as ScriptCommandNodeContent;

            StringParameter dialogC = content.command.GetParameter("choice3") as StringParameter;
            dialogC.stringValue = dsl.text;

            connectionText = "Next_C";
            nextPos.Set(content.nodeRef.position.x + content.nodeSize.x + 125, lastPos.y + content.nodeSize.y + 75);

            previousNode = currentChoiceNode;
        }
    }

    /// <summary>
    /// Adds a RunScript node that calls the child section ThreadName_text, making it if absent;
    /// later lines still go into the current script.
    /// </summary>
    void CreateJumpTo(DialogScriptLine dsl)
    {
        ScriptCommandNodeContent content = new ScriptCommandNodeContent();
        content.InitWithCommand("RunScript", script.serializedObjects);

        if(transform.FindChild(ThreadName + "_" + dsl.text) ==null )
        {
            CreateChildScriptObject(gameObject, dsl.text);
        }

        UnityObjectParameter scriptParam = content.command.GetParameter("script") as UnityObjectParameter;
        scriptParam.value = transform.FindChild(ThreadName + "_" + dsl.text).gameObject.GetComponent<Script>();

        GraphNode currentNode = NodeGenerator(content);


        currentNode.GetPort("Last").AddConnection(previousNode.GetPort(connectionText));

        connectionText = "Next";

        previousNode = currentNode;
    }

    /// <summary>
    /// Sends later lines into the named child section, starting at its entry node, with the same
    /// cursor reset as ResetScriptInfo.
    /// </summary>
    void CreateJumpIn(DialogScriptLine dsl)
    {
        if (transform.FindChild(ThreadName + "_" + dsl.text) == null)
        {
            CreateChildScriptObject(gameObject, dsl.text);
        }

        script = transform.FindChild(ThreadName + "_" + dsl.text).gameObject.GetComponent<Script>();
        previousNode = script.entryNode;

        connectionText = "Next";
        currentChoiceNode = null;
        lastPos = script.entryNode.position;
        nextPos.Set(300, 100);
        idleCounter = 0;
        inIdle = false;
    }

    void CreateIdle(DialogScriptLine dsl)
    {
        inIdle = true;
        ScriptCommandNodeContent content = new ScriptCommandNodeContent();
        content.InitWithCommand("RunScript", script.serializedObjects);

        // Overwrites the line's text with a generated child name. Example: thread "Bob", script
        // "Bob_Opening", idleCounter 0 gives "Opening_IDLE_0" and a child "Bob_Opening_IDLE_0"
        // under the current script's object.
        dsl.text = script.name.Replace(ThreadName + "_", string.Empty) + "_IDLE_" + idleCounter;

        if (script.transform.FindChild(ThreadName + "_" + dsl.text) == null)
        {
            CreateChildScriptObject(script.gameObject, dsl.text);
        }

        UnityObjectParameter scriptParam = content.command.GetParameter("script") as UnityObjectParameter;
        scriptParam.value = script.transform.FindChild(ThreadName + "_" + dsl.text).gameObject.GetComponent<Script>();

        GraphNode currentNode = NodeGenerator(content);

        currentNode.GetPort("Last").AddConnection(previousNode.GetPort(connectionText));

        previousIdleNode = previousNode;
        previousScript = script;
        //All Idle nodes should be generated in the child scripts.
        script = script.transform.FindChild(ThreadName + "_" + dsl.text).gameObject.GetComponent<Script>();
        previousNode = script.entryNode;
        connectionText = "Next";
        lastPos = script.entryNode.position;
        nextPos.Set(300, 100);
        ++idleCounter;
    }

    /// <summary>
    /// Restores the script and node saved by CreateIdle, placing the next node below and to the
    /// right with wider gaps than NodeGenerator uses.
    /// </summary>
    void JumpBackAfterIdle()
    {
        script = previousScript;
        previousNode = previousIdleNode;
        connectionText = "Next";

        lastPos = previousNode.position;
        nextPos.Set(lastPos.x + previousNode.content.nodeSize.x + 250, lastPos.y + previousNode.content.nodeSize.y + 150);
    }

    public void CreateSetFlag(DialogScriptLine dsl)
    {
        ScriptCommandNodeContent content = new ScriptCommandNodeContent();
        content.InitWithCommand("SetFlag", script.serializedObjects);

        // Flags are registered as bool global variables on first use.
        if (GlobalVariableManager.main[dsl.text] == null)
        {
            GlobalVariableManager.main.AddVariable(dsl.text, typeof(bool));
        }

        StringParameter thread = content.command.GetParameter("thread") as StringParameter;
        thread.stringValue = ThreadName;

        StringParameter key = content.command.GetParameter("key") as StringParameter;
        key.stringValue = dsl.text;

        GraphNode currentNode = NodeGenerator(content);

        currentNode.GetPort("Last").AddConnection(previousNode.GetPort(connectionText));

        previousNode = currentNode;

        connectionText = "Next";
    }

    public void CreateIfNode(DialogScriptLine dsl)
    {
        if (inIdle)
        {
            JumpBackAfterIdle();
            inIdle = false;
        }

        // "IF" opens a conditional; any other character marks the else branch of the latest if
        // node.
        if (dsl.character == "IF")
        {

            IfNodeContent content = new IfNodeContent();

            // If nodes are built here rather than in NodeGenerator, which takes only command
            // content; the placement is the same but nextPos then moves left.
            GraphNode currentNode = new GraphNode(script.graph, content);

            lastPos = nextPos;
            currentNode.position = nextPos;

            nextPos.Set(lastPos.x - (content.nodeSize.x + 125), lastPos.y + content.nodeSize.y + 75);

            script.graph.AddNode(currentNode);
            script.graph.Serialize();

            currentNode.GetPort("Last").AddConnection(previousNode.GetPort(connectionText));
            previousNode = currentNode;

            CreateCheckFlag(dsl);
            // Set after CreateCheckFlag, which expects previousNode to be this if node.
            currentIfNode = currentNode;
        }
        else
        {
            previousNode = currentIfNode;
            // The false branch starts 175 below lastPos, the last node placed on the true branch.
            nextPos.Set(lastPos.x, lastPos.y + 175);
            connectionText = "NextIfFalse";
        }


    }

    /// <summary>
    /// The GetFlag node feeds its Return value into the if node's Input and is not in the control
    /// flow, so previousNode stays the if node and the next line links from its NextIfTrue exit.
    /// </summary>
    public void CreateCheckFlag(DialogScriptLine dsl)
    {
        ScriptCommandNodeContent content = new ScriptCommandNodeContent();
        content.InitWithCommand("GetFlag", script.serializedObjects);

        if (GlobalVariableManager.main[dsl.text] == null)
        {
            GlobalVariableManager.main.AddVariable(dsl.text, typeof(bool));
        }

        StringParameter key = content.command.GetParameter("key") as StringParameter;
        key.stringValue = dsl.text;

        GraphNode currentNode = NodeGenerator(content);

        // Overrides NodeGenerator's step, moving the next node right of the GetFlag node and up by
        // its height.
        nextPos.Set(lastPos.x + content.nodeSize.x + 325, lastPos.y - content.nodeSize.y);

        previousNode.GetPort("Input").AddConnection(currentNode.GetPort("Return"));

        connectionText = "NextIfTrue";

    }

    public void CreatePhotoRequest(DialogScriptLine dsl)
    {
        ScriptCommandNodeContent content = new ScriptCommandNodeContent();
        content.InitWithCommand("QueuePhotoRequestAndWait", script.serializedObjects);

        StringParameter thread = content.command.GetParameter("thread") as StringParameter;
        thread.stringValue = ThreadName;
        
        StringParameter id = content.command.GetParameter("id") as StringParameter;
        // The id comes from looking up the photo entry by the line's text.
        id.stringValue = PhotoDatabase.main.GetEntryByName(dsl.text).id;
        Debug.Log("'" +dsl.text+"'");

        GraphNode currentNode = NodeGenerator(content);

        nextPos.Set(lastPos.x + content.nodeSize.x + 325, lastPos.y - content.nodeSize.y);

        previousNode.GetPort(connectionText).AddConnection(currentNode.GetPort("Last"));
        // Following lines hang from the incorrect exit until a correct line switches to the other
        // exit.
        connectionText = "Next_Incorrect";
        previousNode = currentNode;
        currentPhotoNode = currentNode;
    }

    public void SwitchToCorrectPhoto(DialogScriptLine dsl)
    {
        // Only the port changes; layout goes on from wherever the incorrect branch ended.
        previousNode = currentPhotoNode;
        connectionText = "Next_Correct";
    }



    /// <summary>
    /// Places the node at nextPos and steps diagonally. Example: nextPos (300, 100) and a node size
    /// of (200, 80) place it at (300, 100) and leave nextPos at (625, 255). The graph is serialized
    /// after each add.
    /// </summary>
    GraphNode NodeGenerator(ScriptCommandNodeContent content)
    {
        GraphNode currentNode = new GraphNode(script.graph, content);

        lastPos = nextPos;
        currentNode.position = nextPos;

        nextPos.Set(lastPos.x + content.nodeSize.x + 125, lastPos.y + content.nodeSize.y + 75);

        script.graph.AddNode(currentNode);
        script.graph.Serialize();

        return currentNode;
    }

    private void CreateDialogConnections(GraphNode currentNode)
    {
        // The first node of a branch links from the matching exit of the choice node itself.
        if (connectionText == "Next_A" || connectionText == "Next_B" || connectionText == "Next_C")
        {
            currentNode.GetPort("Last").AddConnection(currentChoiceNode.GetPort(connectionText));
        }
        else
        {
            currentNode.GetPort("Last").AddConnection(previousNode.GetPort(connectionText));
        }
    }

    private void CreateChoiceConnections(GraphNode currentNode)
    {
        // With fewer than two recorded branch ends, the list is left as it is and the node links
        // from the cursor port.
        if(currentBranches.Count < 2)
        {
            currentNode.GetPort("Last").AddConnection(previousNode.GetPort(connectionText));
        }
        else
        {
            foreach (GraphNode g in currentBranches)
            {
                currentNode.GetPort("Last").AddConnection(g.GetPort("Next"));
            }
            currentBranches.Clear();
        }
    }

    //Developmental Cleanup Functions
    void ClearScript(Script s)
    {
        List<GraphNode> nodesToRemove = new List<GraphNode>();
        foreach (GraphNode g in s.graph)
        {
            if (g.content.GetType() == typeof(ScriptCommandNodeContent))
            {
                ScriptCommandNodeContent c = g.content as ScriptCommandNodeContent;
                if (c.commandName == "QueueNode" || c.commandName == "QueueChoiceAndWait" || c.commandName == "RunScript" || c.commandName == "SetFlag" || c.commandName == "GetFlag" || c.commandName == "RunScript" || c.commandName == "QueuePhotoRequestAndWait")
                {
                    nodesToRemove.Add(g);
                }
            }

            if (g.content.GetType() == typeof(IfNodeContent))
            {
                nodesToRemove.Add(g);
            }
        }
        foreach (GraphNode g in nodesToRemove)
        {
            s.graph.RemoveNode(g);
        }
    }


}

public class DialogScriptLine
{
    public enum Type
    {
        dialog,
        choice,
        jumpto,
        jumpin,
        setflag,
        checkflag,
        idle,
        photo,
        correct
    }

    /// <summary>
    /// Selects the builder in ParseLine. The character field is the speaker for dialog, the slot
    /// marker for choice, and "IF" or another marker for checkflag.
    /// </summary>
    public Type type;
    //Dialog Node Reqirements
    public string character;
    /// <summary>
    /// Message, section name, flag key or photo entry name, depending on type; idle lines get it
    /// overwritten.
    /// </summary>
    public string text;
    /// <summary>
    /// Copied into the QueueNode delay parameter; only dialog lines read it.
    /// </summary>
    public float delay = 2;
}
