/*
 * Finds and marks the board squares reachable with a dice roll. FindAllPaths runs a depth-first
 * search of exactly diceRoll steps from stNode. When stNode is null it searches from each starting
 * node using up and right moves only. Each complete route goes into allPaths, and its last node is
 * highlighted and tagged as a target with its path index. A clicked target calls SetActivePath,
 * Player walks selectedPath, and ResetAllNodes then restores materials, moves stNode to the
 * reached square and empties allPaths.
 */
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

public class RouteHandler : MonoBehaviour
{
    /// <summary>
    /// Current square of the local player. While it is null, FindAllPaths searches from the
    /// starting routes instead.
    /// </summary>
    public Node stNode;

    [Header("Materials")]
    public Material currentMaterial;
    public Material normalMaterial;
    public Material highlightMaterial;

    /// <summary>
    /// One node list per route from the last search, each without its start square;
    /// Node.activePathIndex indexes into it.
    /// </summary>
    [SerializeField] public List<List<Node>> allPaths;
    public List<Node> selectedPath;

    [Header("Starting Routes")]
    public List<Node> countriesStNodes;

    public int diceRoll;

    public static RouteHandler Instance { get; private set; }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }

        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    public void FindAllPaths(int diceRoll)
    {
        this.diceRoll = diceRoll;
        allPaths = new List<List<Node>>();
        Node startNode = stNode;
        List<Node> currentPath = new List<Node>();
        // A node is added on entry and removed on backtrack, so a route never revisits a node or
        // returns to its start, while different routes may share nodes.
        HashSet<Node> visitedNodes = new HashSet<Node>();
        visitedNodes.Add(startNode);
        if(startNode != null)
        {
            TraverseNodes(startNode, diceRoll, currentPath, visitedNodes);
            SetLastNodeMaterial();
            return;
        }
        // Each search backtracks fully, so currentPath is empty again before the next start node.
        // With a roll of 1, the routes are just the up and right neighbours of each start node.
        foreach (var item in countriesStNodes)
        {
            StartTraverseNodes(item, diceRoll, currentPath, visitedNodes);
        }
        SetLastNodeMaterial();
    }

    public void TraverseNodes(Node currentNode, int remainingSteps, List<Node> currentPath, HashSet<Node> visitedNodes)
    {
        // A route is recorded only after exactly diceRoll moves; branches that reach a dead end
        // earlier record nothing.
        if (remainingSteps == 0)
        {
            // Copied because currentPath keeps changing as the search backtracks.
            allPaths.Add(new List<Node>(currentPath));
            return;
        }

        // Traverse up
        if (currentNode.up != null && visitedNodes.Add(currentNode.up))
        {
            currentPath.Add(currentNode.up);
            TraverseNodes(currentNode.up, remainingSteps - 1, currentPath, visitedNodes);
            // Undoes both additions so that sibling branches see the state from before this step.
            currentPath.RemoveAt(currentPath.Count - 1);
            visitedNodes.Remove(currentNode.up);
        }

        // Traverse down
        if (currentNode.down != null && visitedNodes.Add(currentNode.down))
        {
            currentPath.Add(currentNode.down);
            TraverseNodes(currentNode.down, remainingSteps - 1, currentPath, visitedNodes);
            currentPath.RemoveAt(currentPath.Count - 1);
            visitedNodes.Remove(currentNode.down);
        }

        // Traverse left
        if (currentNode.left != null && visitedNodes.Add(currentNode.left))
        {
            currentPath.Add(currentNode.left);
            TraverseNodes(currentNode.left, remainingSteps - 1, currentPath, visitedNodes);
            currentPath.RemoveAt(currentPath.Count - 1);
            visitedNodes.Remove(currentNode.left);
        }

        // Traverse right
        if (currentNode.right != null && visitedNodes.Add(currentNode.right))
        {
            currentPath.Add(currentNode.right);
            TraverseNodes(currentNode.right, remainingSteps - 1, currentPath, visitedNodes);
            currentPath.RemoveAt(currentPath.Count - 1);
            visitedNodes.Remove(currentNode.right);
        }
    }
    /// <summary>
    /// Same search as TraverseNodes with only up and right moves; FindAllPaths uses it when there
    /// is no stNode yet.
    /// </summary>
    public void StartTraverseNodes(Node currentNode, int remainingSteps, List<Node> currentPath, HashSet<Node> visitedNodes)
    {
        if (remainingSteps == 0)
        {
            allPaths.Add(new List<Node>(currentPath));
            return;
        }

        // Traverse up
        if (currentNode.up != null && visitedNodes.Add(currentNode.up))
        {
            currentPath.Add(currentNode.up);
            StartTraverseNodes(currentNode.up, remainingSteps - 1, currentPath, visitedNodes);
            currentPath.RemoveAt(currentPath.Count - 1);
            visitedNodes.Remove(currentNode.up);
        }

        // Traverse right
        if (currentNode.right != null && visitedNodes.Add(currentNode.right))
        {
            currentPath.Add(currentNode.right);    
            StartTraverseNodes(currentNode.right, remainingSteps - 1, currentPath, visitedNodes);
            currentPath.RemoveAt(currentPath.Count - 1);
            visitedNodes.Remove(currentNode.right);
        }
    }


    void SetLastNodeMaterial()
    {
        for (int i = 0; i < allPaths.Count; i++)
        {
            if (allPaths[i].Count > 0)
            {
                var node = allPaths[i][allPaths[i].Count - 1];
                node.GetComponent<Renderer>().material = highlightMaterial;
                // If two routes end on the same node, the later index overwrites the earlier one,
                // so clicking that node selects the later route.
                node.activePathIndex = i;
                node.isTarget = true;
            }
        }
    }

    /// <summary>
    /// Player sets stNode to the reached square before calling this, and selectedPath must still
    /// hold the walked route. An activePathIndex of -1 together with isTarget false makes the old
    /// targets ignore clicks.
    /// </summary>
    public void ResetAllNodes()
    {
        stNode.GetComponent<Renderer>().material = stNode.stMaterial;
        stNode = selectedPath[selectedPath.Count - 1];
        for (int i = 0; i < allPaths.Count; i++)
        {
            if (allPaths[i].Count > 0)
            {
                var node = allPaths[i][allPaths[i].Count - 1];
                node.GetComponent<Renderer>().material = node.stMaterial;
                node.activePathIndex = -1;
                node.isTarget = false;
            }
        }
        // Stays empty until the next FindAllPaths rebuilds it.
        allPaths.Clear();
    }

    public void SetActivePath(int index)
    {
        // index comes from the clicked Node's activePathIndex, which SetLastNodeMaterial set for
        // the current search.
        selectedPath = allPaths[index];
    }
}
