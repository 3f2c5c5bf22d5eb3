/*
 * Places a horizontal division marker on a diagram and labels it with the real height it stands
 * for. SetDivision moves the marker to a fraction of the diagram's height and scales
 * MeshCreator.instance.ceilingHeight by the same fraction. It then writes the label in metres or
 * feet and inches, depending on UISettingsManager.isMetric.
 */
using TMPro;
using UnityEngine;

namespace DORRATEC
{
    public class UIDiagramDivisionLine : MonoBehaviour
    {
        public TextMeshProUGUI divisionLabel;

        public RectTransform DiagramImage;

        //========================================================================================================//
        private float diagramHeight { get { return DiagramImage.rect.height; } }
        
        //========================================================================================================//
        public float SetDivision(float heightPercent)
        {
            // heightPercent is a fraction of the diagram's height, so 0.5 on a 400-unit-tall
            // diagram puts the line at y 200; x and z stay as they were.
            transform.localPosition = new Vector3(transform.localPosition.x, heightPercent * diagramHeight, transform.localPosition.z);
            float height = MeshCreator.instance.ceilingHeight * heightPercent;
            
            if (UISettingsManager.isMetric)
            {
                // Rounds to three decimals, so 1.23456 is shown as 1.235.
                float height_metric = Mathf.Round(height * 1000.0f) / 1000.0f;    
                divisionLabel.text = string.Format("{0}m",height_metric);
            }
            else
            {
                int feet; int inches;
                // Inches are passed before feet here.
                Utils.MetreToFootAndInch(height, out inches, out feet);
                divisionLabel.text = string.Format("{0}' {1}\"",feet, inches);
            }

            // The returned height is not rounded and does not depend on which units the label
            // uses.
            return height;
        }
    }
}
