/*
 * Editor panel for the tutorial help arrow, worked one step at a time. It shows the fields of the
 * step selected by currentStepEdited from Settings.levelData.tutoSteps and writes edits back.
 * OnSettingsChanged handles one kind of change per call, by priority: a new step count resizes the
 * list, otherwise a new step number switches the edited step, otherwise the field values are
 * stored in the current step and LessonsManager rebuilds the tutorial. numSteps caches the list
 * size from the last refresh, and the step-count field is compared against it.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpArrowSettings : MonoBehaviour {

    /// <summary>
    /// Zero-based index of the step being edited; the step field shows it one-based.
    /// </summary>
    private int currentStepEdited = 0;
    private int numSteps = 0;

    public Toggle previewToggle;
    public InputField currentStepInput;
    public InputField numberStepsInput;
    public InputField targetInput;
    public InputField scaleInput;
    public InputField directionInput;
    public InputField xOffsetInput;
    public InputField yOffsetInput;

    public void RefreshInputFields()
    {
        if (Settings.levelData.tutoSteps != null)
        {
            numSteps = Settings.levelData.tutoSteps.Count;
            if (numberStepsInput != null)
            {
                numberStepsInput.text = numSteps.ToString();
            }
            // With zero steps there is no step to show.
            if (numSteps == 0) return;
            // Keeps the index valid after the list shrinks; for example, index 4 with 3 steps
            // becomes 2.
            currentStepEdited = Mathf.Clamp(currentStepEdited, 0, numSteps - 1);
            if (currentStepInput != null)
            {
                currentStepInput.text = (currentStepEdited + 1).ToString();
            }
            directionInput.text = ((int)Settings.levelData.tutoSteps[currentStepEdited].direction).ToString();
            scaleInput.text = Settings.levelData.tutoSteps[currentStepEdited].scale.ToString();
            xOffsetInput.text = Settings.levelData.tutoSteps[currentStepEdited].xOffset.ToString();
            yOffsetInput.text = Settings.levelData.tutoSteps[currentStepEdited].yOffset.ToString();
            targetInput.text = Settings.levelData.tutoSteps[currentStepEdited].targetObject;
        }
    }

    public void OnSettingsChanged()
    {
        if (Settings.levelData.tutoSteps == null)
        {
            return;
        }

        // Negative counts become 0; non-numeric text makes int.Parse throw.
        int numStepWanted = Mathf.Max(int.Parse(numberStepsInput.text), 0);

        if (numSteps != numStepWanted)
        {
            if (numSteps > numStepWanted)
            {
                int nbStepsToDelete = numSteps - numStepWanted;
                // Removes from the end: going from 5 steps to 3 calls RemoveRange(3, 2), which
                // drops the fourth and fifth steps.
                Settings.levelData.tutoSteps.RemoveRange(numSteps - nbStepsToDelete, nbStepsToDelete);
            }
            else
            {
                int nbStepsToCreate = numStepWanted - numSteps;
                for (int i = 0; i < nbStepsToCreate; i++)
                {
                    Settings.levelData.tutoSteps.Add(new TutoItem());
                }
            }

            currentStepEdited = Mathf.Clamp(currentStepEdited, 0, numSteps - 1);
            currentStepInput.text = (currentStepEdited + 1).ToString();
            // RefreshInputFields recounts numSteps from the list and clamps the index again
            // against the new size. This branch and the step switch both return before initTuto,
            // so only field edits rebuild the tutorial.
            RefreshInputFields();
            return;
        }
        else
        {
            // With zero steps there is no step to switch to or edit.
            if (numSteps == 0) return;
            // An input of 0 gives -1 and is clamped to the first step; a number past the end is
            // clamped to the last.
            int newCurrentStep = int.Parse(currentStepInput.text) - 1;
            if (currentStepEdited != newCurrentStep)
            {
                numSteps = Settings.levelData.tutoSteps.Count;
                currentStepEdited = Mathf.Clamp(newCurrentStep, 0, numSteps - 1);
                currentStepInput.text = (currentStepEdited + 1).ToString();
                RefreshInputFields();
                return;
            }
            else
            {
                if (directionInput != null)
                {
                    if (directionInput.text != string.Empty)
                    {
                        // The direction is entered as the integer value of e_directions.
                        Settings.levelData.tutoSteps[currentStepEdited].direction = (e_directions)int.Parse(directionInput.text);
                    }
                }
                if (scaleInput != null)
                {
                    if (scaleInput.text != string.Empty)
                    {
                        Settings.levelData.tutoSteps[currentStepEdited].scale = float.Parse(scaleInput.text);
                    }
                }
                if (xOffsetInput != null)
                {
                    if (xOffsetInput.text != string.Empty)
                    {
                        Settings.levelData.tutoSteps[currentStepEdited].xOffset = int.Parse(xOffsetInput.text);
                    }
                }
                if (yOffsetInput != null)
                {
                    if (yOffsetInput.text != string.Empty)
                    {
                        Settings.levelData.tutoSteps[currentStepEdited].yOffset = int.Parse(yOffsetInput.text);
                    }
                }
                if (targetInput != null)
                {
                    if (targetInput.text != string.Empty)
                    {
                        Settings.levelData.tutoSteps[currentStepEdited].targetObject = targetInput.text;
                    }
                }
            }
        }

        LessonsManager.instance.initTuto();
    }

    public void OnPreviewToggleChanged(bool value)
    {
        LessonsManager.instance.preview = value;
        // The preview uses whichever step is being edited at the moment the toggle changes.
        LessonsManager.instance.previewStep = currentStepEdited;

        LessonsManager.instance.initTuto();
    }
}
