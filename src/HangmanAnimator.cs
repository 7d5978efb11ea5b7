/*
 * Plays the hangman drawing as a loop: every Delay seconds it shows the next part in HangParts,
 * and after the last one it hides all parts and starts again.
 */
using UnityEngine;

public class HangmanAnimator : MonoBehaviour
{
    public int Index = -1;
    private float countedTime = 0;
    public GameObject[] HangParts;
    public float Delay = 0.5f;

    void Update()
    {
        countedTime += Time.deltaTime;
        if (countedTime > Delay)
        {
            if (Index + 1 >= HangParts.Length)
            {
                foreach (GameObject go in HangParts)
                    go.SetActive(false);
                Index = -1;
                countedTime = 0;
                return;
            }
            Index++;
            HangParts[Index].SetActive(true);
            countedTime = 0;
        }
    }
}
