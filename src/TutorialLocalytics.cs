/*
 * Plain data: a tutorial name with one step's number and name.
 */
using UnityEngine;

public class TutorialLocalytics
{
    public string tutorName;
    public int stepNumber;
    public string stepName;
}
