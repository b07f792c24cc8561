/*
 * Displays one league row of a profile: Start asserts that the title, value and percent text
 * meshes are assigned, and Set writes the given strings straight into them.
 */
namespace RenteNix
{
    using UnityEngine;
    using Libs;

    public class ProfileLeagueItem : MonoBehaviour
    {
        public tk2dTextMesh valueText;
        public tk2dTextMesh titleText;
        public tk2dTextMesh percentText;

        private void Start()
        {
            Assert.IsAssigned(this.valueText);
            Assert.IsAssigned(this.titleText);
            Assert.IsAssigned(this.percentText);
        }

        public void Set(string title, string value, string percents, bool curr)
        {
            this.titleText.text = title;
            this.valueText.text = value;
            this.percentText.text = percents;
        }
	}
}
