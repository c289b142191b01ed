/*
 * Holds a player's slot index and score. The power-ups and PlayerBubble read the index,
 * ChangePoints adds signed amounts and SetPoints replaces the score.
 */
using UnityEngine;

public class PlayerInfo : MonoBehaviour
{
    [SerializeField]
    private float points;
    [SerializeField]
    private int index;


    public void SetIndex(int ind)
    {
        index= ind;
    }
     public int GetIndex()
    {
        return index;
    }
    public void ChangePoints(float change)
    {
        Debug.Log(change);
        points += change;
        
    }
    public void SetPoints(float setPoints)
    {
        points = setPoints;
    }
    public float GetPoints()
    {
        return points;
    }
}
