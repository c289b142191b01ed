/*
 * Runs a countdown round and, when time runs out, shows an animated bar chart of each player's
 * points. Start finds the timer text by the "Score" tag and hides the table and columns. Update
 * rewrites the timer every frame. It counts down only while the round runs and InputManager
 * reports at least one player, and ends the round once time is below zero and a checked player's
 * PlayerBubble is alive. showScoreTable snapshots points and the top score from InputManager and
 * sets animatingBars, which Update uses to grow every bar and number together.
 */
using TMPro;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    [SerializeField]private float timeLimit = 10f;
    public GameObject timer;
    private int[] scores;
    private float interpolator;
    private int maxScore;
    public GameObject scoreTable;
    public GameObject[] scoreColumns;
    public GameObject[] scoreBars;
    public GameObject[] scoreText;
    public GameObject[] player;

    private bool gameOver = false;
    private bool animatingBars = false;

    private void Start()
    {
        Time.timeScale = 1f; 
        timer = GameObject.FindGameObjectWithTag("Score");
        timer.SetActive(true);
        scoreTable.SetActive(false);
        for (int i =0; i< scoreColumns.Length; i++)
        {
            scoreColumns[i].SetActive(false);
        }
    }
    private void Update()
    {
        // The tag query is repeated every frame, and index i is used as if it matched
        // InputManager's player order, so this array must hold at least NumberOfPlayers objects.
        player = GameObject.FindGameObjectsWithTag("Player");
        timer.gameObject.GetComponent<TMP_Text>().text = timeLimit.ToShortString();
        
        if(!gameOver && InputManager.instance.NumberOfPlayers() > 0)
        {
            Time.timeScale = 1f;
            timeLimit -= Time.deltaTime;

            for(int i = 0; i < InputManager.instance.NumberOfPlayers(); i++)
            {
                if(player[i].GetComponentInChildren<PlayerBubble>().isAlive && timeLimit < 0)
                {
                    gameOver = true;
                    showScoreTable();
                }
            }
        }

        if (animatingBars)
        {
            // Moves a deltaTime fraction of the remaining gap toward 1, so bars ease out. This
            // runs once a frame, for every bar alike.
            interpolator = Mathf.Lerp(interpolator, 1, Mathf.Min(Time.deltaTime, 0.9f));
            // Lerp only approaches 1 and never reaches it, so this threshold snaps the value to 1
            // and clears animatingBars; without it the animation would never end.
            if (interpolator > 0.999f)
            {
                interpolator = 1;
                animatingBars = false;
            }
            for (int i = 0; i < scores.Length; i++)
            {
                float shownScore = scores[i] * interpolator;
                scoreText[i].GetComponent<TMP_Text>().text = ((int)shownScore).ToString();
                Vector2 barSize = scoreBars[i].GetComponent<RectTransform>().sizeDelta;
                // The top score fills 240 units, so maxScore 50 and shownScore 25 give 120. A zero
                // maxScore keeps bars flat and avoids dividing by zero.
                barSize.y = maxScore > 0 ? (240 * shownScore) / maxScore : 0f;
                scoreBars[i].GetComponent<RectTransform>().sizeDelta = barSize;
            }
        }
    }

    private void showScoreTable()
    {
        maxScore = 0;
        // Points are copied once here, so later point changes leave the table as it is; because
        // maxScore starts at 0, zero or negative scores all give flat bars.
        scores = new int[InputManager.instance.NumberOfPlayers()];
        scoreTable.SetActive(true);
        animatingBars = true;
        for (int i = 0; i < InputManager.instance.NumberOfPlayers(); i++)
        {
            scoreColumns[i].SetActive(true);
            scores[i] = (int)InputManager.instance.GetPointOnPlayer(i); 
            if (scores[i] > maxScore)
            {
                maxScore = scores[i];
            }
        }
    }

    private void RestartGame()
    {
        
    }
}
