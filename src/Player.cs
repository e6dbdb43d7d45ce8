/*
 * Networked board piece for one client. Start colours and places the piece by its owner id and, on
 * the owning client, sends the player's name to the server. Each frame the owner shows whose turn
 * it is; on its own turn Space starts the dice animation, which runs the route search, and
 * clicking a target node sets canPlayerMove so Move walks the chosen path. A walk ends either with
 * a question for the clicked country or, on a black node, with rolling re-enabled and no question.
 * The flags canRoll, canPlayerMove, canShowQuestion and isBlackNode on GameplayHandler carry the
 * state between these steps.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

public class Player : NetworkBehaviour
{
    [Header("Route References")]
    int routePosition;
    public int steps;
    /// <summary>
    /// Stays set for the whole Move coroutine, so Update neither restarts the walk nor rewrites the
    /// turn label while walking.
    /// </summary>
    bool isMoving;

    /// <summary>
    /// Index into RouteHandler.selectedPath of the node being walked to; it is reset to 0 when a
    /// walk finishes.
    /// </summary>
    int nodeCount;

    /// <summary>
    /// This runs locally for every spawned piece, other clients' pieces included, and each time it
    /// re-enables rolling and questions on this machine's GameplayHandler.
    /// </summary>
    public override void OnNetworkSpawn()
    {
        GameplayHandler.Instance.canRoll = true;
        GameplayHandler.Instance.canShowQuestion = true;
        base.OnNetworkSpawn();
    }

    private void Start()
    {
        // The slot comes from OwnerClientId: id 0 is player 1, up to id 3 as player 4. For
        // example, id 2 gives playerNumber 3, which selects case 2 and player 3's colour and start.
        // Ids above 3 get no colour, position or name.
        var playerNumber = OwnerClientId + 1;

        if (playerNumber > 4)
        {
            return;
        }

        switch (playerNumber - 1)
        {
            case 0:
                GetComponentInChildren<Renderer>().material = GameplayHandler.Instance.P1_Color;
                transform.position = GameplayHandler.Instance.P1_Position.position;
                // Colour and start position apply to every copy of the piece; only the owner sends
                // its name and tints its own name panel.
                if (!IsOwner) return;
                NetworkDataHandler.Instance.P1_Name_ServerRpc(EditPlayerName.Instance.GetPlayerName());
                UIHandler.Instance.pnlPlayerNameBG.GetComponent<Image>().color = GameplayHandler.Instance.P1_Color.color;
                break;
            case 1:
                GetComponentInChildren<Renderer>().material = GameplayHandler.Instance.P2_Color;
                transform.position = GameplayHandler.Instance.P2_Position.position;
                if (!IsOwner) return;
                NetworkDataHandler.Instance.P2_Name_ServerRpc(EditPlayerName.Instance.GetPlayerName());
                UIHandler.Instance.pnlPlayerNameBG.GetComponent<Image>().color = GameplayHandler.Instance.P2_Color.color;
                break;
            case 2:
                GetComponentInChildren<Renderer>().material = GameplayHandler.Instance.P3_Color;
                transform.position = GameplayHandler.Instance.P3_Position.position;
                if (!IsOwner) return;
                NetworkDataHandler.Instance.P3_Name_ServerRpc(EditPlayerName.Instance.GetPlayerName());
                UIHandler.Instance.pnlPlayerNameBG.GetComponent<Image>().color = GameplayHandler.Instance.P3_Color.color;
                break;
            case 3:
                GetComponentInChildren<Renderer>().material = GameplayHandler.Instance.P4_Color;
                transform.position = GameplayHandler.Instance.P4_Position.position;
                if (!IsOwner) return;
                NetworkDataHandler.Instance.P4_Name_ServerRpc(EditPlayerName.Instance.GetPlayerName());
                UIHandler.Instance.pnlPlayerNameBG.GetComponent<Image>().color = GameplayHandler.Instance.P4_Color.color;
                break;

            default:
                break;
        }
    }

    void Update()
    {
        if (!IsOwner) { return; }


        // playerTurn holds a zero-based client id. For example, value 2 on a client whose id is 0
        // shows P3_Name followed by " Turn!".
        if (NetworkDataHandler.Instance.playerTurn.Value != (int)OwnerClientId)
        {
            switch (NetworkDataHandler.Instance.playerTurn.Value)
            {
                case 0:
                    UIHandler.Instance.txtPlayerTurn.text = NetworkDataHandler.Instance.P1_Name.Value.ToString() + " Turn!";
                    break;
                case 1:
                    UIHandler.Instance.txtPlayerTurn.text = NetworkDataHandler.Instance.P2_Name.Value.ToString() + " Turn!";
                    break;
                case 2:
                    UIHandler.Instance.txtPlayerTurn.text = NetworkDataHandler.Instance.P3_Name.Value.ToString() + " Turn!";
                    break;
                case 3:
                    UIHandler.Instance.txtPlayerTurn.text = NetworkDataHandler.Instance.P4_Name.Value.ToString() + " Turn!";
                    break;
                default:
                    break;
            }
            return;
        }

        if (isMoving) { return; }
        UIHandler.Instance.txtPlayerTurn.text = "Your Turn!";

        // Integer Random.Range excludes its upper bound, so steps is 1 to 6. canRoll stays true
        // until the shuffle ends and DisplayResult clears it.
        if (Input.GetKeyDown(KeyCode.Space) && GameplayHandler.Instance.canRoll)
        {
            steps = Random.Range(1, 7);
            StartCoroutine(UIHandler.Instance.ShuffleDice(steps));
        }

        // canPlayerMove is set when a target Node is clicked. Move sets isMoving before its first
        // yield, so on later frames the isMoving check above stops another start.
        if (GameplayHandler.Instance.canPlayerMove)
        {
            StartCoroutine(Move());
        }
    }

    IEnumerator Move()
    {
        if (isMoving)
        {
            yield break;
        }
        isMoving = true;

        // Paths exclude the start square, so the first node walked to is one step away.
        while (nodeCount < RouteHandler.Instance.selectedPath.Count)
        {
            Vector3 nextPos = RouteHandler.Instance.selectedPath[nodeCount].transform.position;
            // MoveToNextNode moves the piece each frame until it sits exactly on the node; a 0.1 s
            // pause follows before the next node.
            while (MoveToNextNode(nextPos))
            {
                yield return null;
            }
            yield return new WaitForSeconds(0.1f);
            nodeCount++;
        }

        foreach (var item in RouteHandler.Instance.allPaths)
        {
            item[0].GetComponent<Renderer>().material = RouteHandler.Instance.normalMaterial;
        }

        // Assigning stNode first means ResetAllNodes restores the reached square's own material.
        // ShowQuestion then clears canShowQuestion.
        if (GameplayHandler.Instance.canShowQuestion && !GameplayHandler.Instance.isBlackNode)
        {
            RouteHandler.Instance.stNode = RouteHandler.Instance.selectedPath[RouteHandler.Instance.selectedPath.Count - 1];
            RouteHandler.Instance.ResetAllNodes();
            UIHandler.Instance.ShowQuestion();
        }

        // A black node gets no question; the flags are reset so the same player may roll again,
        // and nothing here calls PlayerTurn_ServerRpc.
        if (GameplayHandler.Instance.isBlackNode)
        {
            foreach (var item in RouteHandler.Instance.allPaths)
            {
                item[0].GetComponent<Renderer>().material = RouteHandler.Instance.normalMaterial;
            }
            RouteHandler.Instance.stNode = RouteHandler.Instance.selectedPath[RouteHandler.Instance.selectedPath.Count - 1];
            RouteHandler.Instance.ResetAllNodes();
            GameplayHandler.Instance.canPlayerMove = false;
            GameplayHandler.Instance.canRoll = true;
            GameplayHandler.Instance.canShowQuestion = true;
        }

        isMoving = false;
        // The next walk starts again from index 0 of a new selectedPath.
        nodeCount = 0;
        GameplayHandler.Instance.canPlayerMove = false;
        GameplayHandler.Instance.isBlackNode = false;
    }

    bool MoveToNextNode(Vector3 goal)
    {
        // Moves toward goal at 12 units per second and returns true while the piece is not there
        // yet. MoveTowards lands exactly on goal, so the equality test ends the loop; at 60 fps
        // each step is 0.2 units.
        return goal != (transform.position = Vector3.MoveTowards(transform.position, goal, 12f * Time.deltaTime));
    }
}
