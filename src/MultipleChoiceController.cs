/*
 * Makes a group of child buttons act as a single- or multi-select choice, keeping it in
 * SelectedIndex and IsSelected and showing the children of each selected button. Start builds the
 * arrays and then loads the pref stored under PlayerPrefsKey, which overrides the inspector
 * selection. Button callbacks only change state, and Update applies and saves it whenever
 * SelectedIndex differs from the last applied value.
 */
using System;
using UnityEngine;

[AddComponentMenu("Rensanix/MultipleChoiceController")]
public class MultipleChoiceController : MonoBehaviour
{
	public string PlayerPrefsKey;
	public bool AllowMultiSelect;

	public int SelectedIndex = -1;
	/// <summary>
	/// Holds the last index applied by Update. It is set to -2, which this code never assigns to
	/// SelectedIndex, to force a reapply and save after a multi-select change that may leave
	/// SelectedIndex unchanged.
	/// </summary>
	int selIxLastUpdate = -1;

	public ButtonController[] Buttons;
	public string[] Values;

	public bool[] IsSelected;

	/// <summary>
	/// Joins multi-select values in the stored pref, e.g. "a###c" for the first and third of values
	/// a, b, c.
	/// </summary>
	const string MultiSelSeparator = "###";

	void Start()
	{
		initButtons();
		loadPref();
	}

	void initButtons()
	{
		// be allow to manually set in inspector for exactness
		if (Buttons == null || Buttons.Length < 1)
			Buttons = GetComponentsInChildren<ButtonController>();

		string[] orig = Values == null ? new string[0] : Values;
		bool[] origSel = IsSelected == null ? new bool[0] : IsSelected;

		// Both arrays are rebuilt to the button count. Inspector values and selections fill the
		// leading slots, and a missing value falls back to the button's object name.
		Values = new string[Buttons.Length];
		IsSelected = new bool[Buttons.Length];

		bool hadSelection = false;

		for (int i=0; i<Buttons.Length; i++)
		{
			// manual values are allowed
			if (i < orig.Length)
				Values[i] = orig[i];

			// default values
			if (Values[i] == null)
				Values[i] = Buttons[i].gameObject.name;

			// update selection state
			IsSelected[i] = (i < origSel.Length && origSel[i]) || i == SelectedIndex;

			// select first
			if (IsSelected[i])
			{
				if (SelectedIndex < 0)
					SelectedIndex = i;
				hadSelection = true;
			}

			// callbacks
			Buttons[i].CallbackOnTrigger += onButtonTriggered;
		}

		if (!hadSelection && !AllowMultiSelect)
			SelectedIndex = 0;

		onChangeSelection();
	}

	void onButtonTriggered (OneShotAction obj)
	{
		for (int i=0; i<Buttons.Length; i++)
			if (Buttons[i] == obj)
		{	
			// toggle single selection
			if (!AllowMultiSelect || !IsSelected[i])
				SelectedIndex = i;
			else
			{
				// toggle multiselect selection, and wait for update loop save
				selIxLastUpdate = -2;
				IsSelected[i] = false;

				// only active index supports multiselect for now
				if (SelectedIndex == i)
				{
					// When the deselected button was the active index, the first remaining
					// selected button becomes active, or -1 if none remain.
					SelectedIndex = -1;
					for (int j=0; j<Buttons.Length && SelectedIndex < 0; j++)
						if (IsSelected[j])
							SelectedIndex = j;
				}
			}
		}
	}

	void Update()
	{
		if (selIxLastUpdate != SelectedIndex)
		{
			selIxLastUpdate = SelectedIndex;
			onChangeSelection();
			savePref();
		}
	}

	void onChangeSelection()
	{
		for (int i=0; i<Buttons.Length; i++)
		{
			// update selection or multiple multi-select options
			IsSelected[i] = SelectedIndex == i || (AllowMultiSelect && IsSelected[i]);

			// enable children if selected
			foreach(Transform child in Buttons[i].transform)
				child.gameObject.SetActive(IsSelected[i]);
		}
	}

	void loadPref()
	{
		if (string.IsNullOrEmpty(PlayerPrefsKey) || !PlayerPrefs.HasKey(PlayerPrefsKey))
			return;

		if (Values.Length < 1)
			Debug.LogError("No values loaded in MultipleChoiceController, but stored pref was found for key=" + PlayerPrefsKey);

		SelectedIndex = -1;
		string stringVal = PlayerPrefs.GetString(PlayerPrefsKey);
		string[] stringVals = AllowMultiSelect ? stringVal.Split(new string[]{MultiSelSeparator}, StringSplitOptions.RemoveEmptyEntries) :
			new string[]{stringVal};

		if (AllowMultiSelect)
			selIxLastUpdate = -2;

		// Every matching value is marked and SelectedIndex ends on the last match, so loading
		// "a###c" selects indexes 0 and 2 with SelectedIndex 2.
		for (int i=0; i<Values.Length; i++)
		{
			IsSelected[i] = false;
			for (int j=0; j<stringVals.Length; j++)
				if (Values[i].Equals(stringVals[j]))
			{
				SelectedIndex = i;
				IsSelected[i] = true;
			}
		}

		if (SelectedIndex < 0 && !AllowMultiSelect)
			Debug.LogError("Found stored pref for key=" + PlayerPrefsKey + ", val=" + (AllowMultiSelect ? Utilities.Print(stringVals) : stringVal) + ", but not found in options=" + Utilities.Print(Values));
	}

	void savePref()
	{
		if (string.IsNullOrEmpty(PlayerPrefsKey))
			return;

		string val = null;
	
		if (AllowMultiSelect)
		{
			// A multi-select group with nothing selected saves an empty string, which loads back
			// as no selection.
			val = string.Empty;
			for (int i=0; i<Values.Length; i++)
				if (IsSelected[i])
					val += (val.Length > 0 ? MultiSelSeparator : string.Empty) + Values[i];
		}
		else if (SelectedIndex >= 0 && SelectedIndex < Values.Length)
			val = Values[SelectedIndex];
		else
			return;
	
		PlayerPrefs.SetString(PlayerPrefsKey, val);
	}
}
