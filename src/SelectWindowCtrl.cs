/*
 * Lays out the choice buttons for a selection prompt. Three choices use the configured positions;
 * two use half of positions 1 and 3, for example (0,200) and (0,-200) become (0,100) and (0,-100).
 * Any other count leaves the buttons unchanged.
 */
using UnityEngine;

public class SelectWindowCtrl : MonoBehaviour
{
	public GameObject SelectBtnObj_1;
	public GameObject SelectBtnObj_2;
	public GameObject SelectBtnObj_3;

	public Vector2 SelectBtnPos_1;
	public Vector2 SelectBtnPos_2;
	public Vector2 SelectBtnPos_3;

	public void SetContentsData(Torsato.Adventure.SelectData data)
	{
		int cnt = data.select_list.Count;

		if(cnt == 3)
		{
			SelectBtnObj_1.transform.localPosition = SelectBtnPos_1;
			SelectBtnObj_1.SetActive(true);
			
			SelectBtnObj_2.transform.localPosition = SelectBtnPos_2;
			SelectBtnObj_2.SetActive(true);
			
			SelectBtnObj_3.transform.localPosition = SelectBtnPos_3;
			SelectBtnObj_3.SetActive(true);
		}
		else if(cnt == 2)
		{
			SelectBtnObj_1.transform.localPosition = SelectBtnPos_1 / 2;
			SelectBtnObj_2.transform.localPosition = SelectBtnPos_3 / 2;
			SelectBtnObj_3.SetActive(false);
		}
	}
}
