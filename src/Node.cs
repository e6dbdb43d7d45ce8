/*
 * A board square linked to up to four neighbours. Start caches its own material so RouteHandler
 * can restore it after highlighting, and a click on a target square passes on its country and path
 * index.
 */
using UnityEngine;

public class Node : MonoBehaviour
{
    public Node up, down, left, right;
    public string country;
    
    public bool isTarget;
    public int activePathIndex;
    public bool isBlackNode;
    public Material stMaterial;

    void Start()
    {
        stMaterial = GetComponent<Renderer>().material;
    }
    private void OnMouseDown()
    {
        if (isTarget)
        {
            QuestionsManager.Instance.selectedCountry = country;
            GameplayHandler.Instance.canPlayerMove = true;
            RouteHandler.Instance.SetActivePath(activePathIndex);
            if (isBlackNode)
            {
                GameplayHandler.Instance.isBlackNode = isBlackNode;
            }
        }
    }
}
