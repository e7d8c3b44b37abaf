/*
 * Builds the level-select grid by cloning an initial button for each level up to
 * LevelManager.maxLevels and placing the clones in two rows through anchor offsets. Each clone
 * gets its index as button value and ID, has its icons hidden and is refreshed with that level's
 * texture. The widgets are kept in lists so that reFixButtons can reapply every anchor later. Each
 * call to forceStart adds another full set of clones.
 */
using UnityEngine;
using System.Collections.Generic;

public class ButtonSpacer : MonoBehaviour {
	public int vxSpacing = 200;
	public int vySpacing = 200;
	
	public ClickyUnlocky initialButton;
	public Texture[] levelTextures;
	
	public List<UIWidget> allButtons = new List<UIWidget>();
	public List<ClickyUnlocky> allclickies = new List<ClickyUnlocky>();

	public void forceStart() {
		UIWidget initialWidget = initialButton.GetComponent<UIWidget>();
		allButtons.Add(initialWidget);
		allclickies.Add(initialButton);
		for(int i=1; i<LevelManager.maxLevels; i++) {
			GameObject inst = UnityEngine.Object.Instantiate(initialButton.gameObject);
			inst.transform.parent = initialButton.transform.parent;
			inst.transform.localPosition = initialButton.transform.localPosition;
			inst.transform.localScale = initialButton.transform.localScale;
			
			UIWidget widget = inst.GetComponent<UIWidget>();
			ClickyUnlocky clicky = inst.GetComponent<ClickyUnlocky>();
			LandenexButton button = inst.GetComponent<LandenexButton>();
			button.myInt = i;
			allButtons.Add(widget);
			allclickies.Add(clicky);
			
			// Example: with spacing 200, index 5 goes to column 2 (x +400) and row 1 (y -200);
			// even indices stay in the initial button's row.
			int xCell = (xCellForIndex(i) * vxSpacing);
			int yCell = (yCellForIndex(i) * vySpacing * -1);
			
			widget.rightAnchor.Set(initialWidget.rightAnchor.relative, initialWidget.rightAnchor.absolute + xCell);
			widget.leftAnchor.Set(initialWidget.leftAnchor.relative, initialWidget.leftAnchor.absolute + xCell);
			
			widget.topAnchor.Set(initialWidget.topAnchor.relative, initialWidget.topAnchor.absolute + yCell);
			widget.bottomAnchor.Set(initialWidget.bottomAnchor.relative, initialWidget.bottomAnchor.absolute + yCell);
			widget.UpdateAnchors();
			
			inst.name = "vs" + i;
			
			for(int j=0; j<clicky.icons.Count; j++) {
				clicky.icons[j].SetActive(false);
			}
			
			clicky.myCarID = i;
			// levelTextures must hold at least maxLevels entries, indexed by level.
			clicky.doUpdate(true, levelTextures[i]);
		}
		initialButton.doUpdate(true);
	}
	public void unFixButtons()
	{
		reFixButtons();
	}
	public void reFixButtons()
	{
		if(allButtons.Count == 0) {
			return;
		}
		for(int i=0; i<allButtons.Count; i++) {
			allButtons[i].UpdateAnchors();
		}
	}
	
	private int xCellForIndex(int inVal) {
		// inVal/2 is already integer division, so flooring does not change the result.
		return Mathf.FloorToInt(inVal/2);
	}
	
	private int yCellForIndex(int inVal) {
		return inVal % 2;
	}
}
