/*
 * Edits the division heights of one wall using a column of cloned sliders. Each slider is paired
 * by index with a cloned line in a preview diagram. SetWall reads the wall's stored divisions from
 * MeshCreator, destroys any earlier sliders and lines, and adds one slider per value. Moving a
 * slider redraws its paired line and label. Saving reads every slider value, sorts the values and
 * hands them back to MeshCreator for that wall, then hides the window. The two lists must keep the
 * same length and order, because every method pairs them by index.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DORRATEC
{
    public class UIWallDivisionEditor : MonoBehaviour
    {
        [Header("Options")]
        [Space(10)]
        public int maxDivisions = 10;
        [Header("Preview Diagram")]
        [Space(10)]
        public TextMeshProUGUI TotalHeightDisplay;
        public UIDiagramDivisionLine DiagramDivisionLine;
        [Header("Slider Gameobjects")]
        [Space(10)]
        public Slider WallDivisionSlider;
        public ContentSizeFitter SlidersContainer;
        public Slider AddSliderIcon;

        private Transform wallTransform;
        /// <summary>
        /// Parallel to wallDivisionLines: entry i of each list describes the same division.
        /// </summary>
        private List<UIWallDivision> wallDivisionSliders = new List<UIWallDivision>();
        private List<UIDiagramDivisionLine> wallDivisionLines = new List<UIDiagramDivisionLine>();
        /// <summary>
        /// Values read from MeshCreator when the wall is set. They are used only to build the first
        /// sliders; edits are read back from the sliders.
        /// </summary>
        private List<float> originalWallDivisions;

        public void SetWall(Transform wall)
        {
            wallTransform = wall;
            originalWallDivisions = MeshCreator.instance.GetWallDivisions(wall);
            ClearOldData();
            for (int i = 0; i < originalWallDivisions.Count; i++)
            {
                AddDivision(originalWallDivisions[i]);
            }

            //make sure the add button is last on the list when setting a wall
            AddSliderIcon.transform.SetAsLastSibling();
        }

        public void SaveAndCloseWindow()
        {
            List<float> wallDivisions = new List<float>();
            for (int i = 0; i < wallDivisionSliders.Count; i++)
            {
                wallDivisions.Add(wallDivisionSliders[i].slider.value);
            }
            // Saved values come out ascending whatever the slider order; for example, sliders at
            // 2.4 and 0.9 are saved as 0.9, 2.4.
            wallDivisions.Sort();
            MeshCreator.instance.SetWallDivision(wallDivisions, wallTransform);
            CloseWindow();
        }

        public void CloseWindow()
        {
            gameObject.SetActive(false);
            UIRoomEditor.instance.HideWallOption();
        }

        /// <summary>
        /// The loop finds the slider's index so the diagram line at the same index can be destroyed
        /// as well. The break is needed because the list is changed inside the loop.
        /// </summary>
        public void RemoveDivision(UIWallDivision division)
        {
            for (int i = 0; i < wallDivisionSliders.Count; i++)
            {
                if (wallDivisionSliders[i] == division)
                {
                    wallDivisionSliders.Remove(division);
                    Destroy(division.gameObject);
                    // The line at index i is destroyed before it is removed. Removing the slider
                    // has not shifted wallDivisionLines, so i still points at the matching line.
                    Destroy(wallDivisionLines[i].gameObject);
                    wallDivisionLines.Remove(wallDivisionLines[i]);

                    //re enable add button incase the user has less then the max divisions
                    AddSliderIcon.gameObject.SetActive(true);
                    RefreshLayout();
                    break;
                }
            }
        }

        public void AddDivision(float startingValue)
        {
            //the origional slider is a part of the vertical layout
            //so you need to activiate it and make a copy before deactivating
            WallDivisionSlider.gameObject.SetActive(true);
            // The clone starts at the add button's position and is parented to the slider
            // container.
            GameObject sliderGameObject = Instantiate(WallDivisionSlider.gameObject, SlidersContainer.transform);
            sliderGameObject.transform.position = AddSliderIcon.transform.position;
            WallDivisionSlider.gameObject.transform.SetAsLastSibling();
            // The template and then the add button are moved to the end, so each new slider sits
            // above both.
            AddSliderIcon.gameObject.transform.SetAsLastSibling();
            WallDivisionSlider.gameObject.SetActive(false);
            RefreshLayout();
            UIWallDivision wallDivision = sliderGameObject.GetComponent<UIWallDivision>();
            wallDivision.slider.value = startingValue;
            wallDivisionSliders.Add(wallDivision);

            UIDiagramDivisionLine wallDivisionLine = Instantiate(DiagramDivisionLine.gameObject, DiagramDivisionLine.transform.parent).GetComponent<UIDiagramDivisionLine>();
            wallDivisionLine.gameObject.SetActive(true);
            // SetDivision positions the diagram line and returns a distance, which becomes the
            // slider's height label.
            float distance = wallDivisionLine.SetDivision(startingValue);
            wallDivision.SetHeight(distance);
            wallDivisionLines.Add(wallDivisionLine);

            if (wallDivisionSliders.Count >= maxDivisions)
            {
                AddSliderIcon.gameObject.SetActive(false);
            }

            // The metric display rounds to three decimals; for example, a ceiling height of
            // 2.43789 becomes Round(2437.89) / 1000 = 2.438 and shows as "2.438m".
            if (UISettingsManager.isMetric)
            {
                TotalHeightDisplay.text = string.Format("{0}m", Mathf.Round(MeshCreator.instance.ceilingHeight * 1000) / 1000);
            }
            else
            {
                int heightFT = 0;
                int heightInch = 0;
                // The out arguments are passed inches first, then feet.
                Utils.MetreToFootAndInch(MeshCreator.instance.ceilingHeight, out heightInch, out heightFT);
                TotalHeightDisplay.text = string.Format("{0}\' {1}\"", heightFT, heightInch);
            }

        }

        /// <summary>
        /// This is a linear search that matches the slider reference. It does not stop at the first
        /// match, so every entry is checked.
        /// </summary>
        public void OnSliderChanged(Slider slider)
        {
            for (int i = 0; i < wallDivisionSliders.Count; i++)
            {
                if (slider == wallDivisionSliders[i].slider)
                {
                    float distance = wallDivisionLines[i].SetDivision(slider.value);
                    wallDivisionSliders[i].SetHeight(distance);
                }
            }
        }

        /// <summary>
        /// This relies on both lists having equal length. It also shows the add button again, since
        /// the new wall starts with no sliders.
        /// </summary>
        private void ClearOldData()
        {
            for (int i = 0; i < wallDivisionSliders.Count; i++)
            {
                Destroy(wallDivisionSliders[i].gameObject);
                Destroy(wallDivisionLines[i].gameObject);
            }
            wallDivisionSliders.Clear();
            wallDivisionLines.Clear();
            AddSliderIcon.gameObject.SetActive(true);
        }

        /// <summary>
        /// This is because it takes multiple frames for a vertical layout
        /// to redo the layout
        /// </summary>
        async void RefreshLayout()
        {
            // Because this method is async void, callers go on at once; the fit mode switches back
            // to PreferredSize only at the end of the current frame.
            SlidersContainer.verticalFit = ContentSizeFitter.FitMode.MinSize;
            await new WaitForEndOfFrame();
            SlidersContainer.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        }
    }
}
