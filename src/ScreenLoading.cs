using UnityEngine;
using System;

public class ScreenLoading : MenuBase
{
    public TextMesh stagenameText;
    public TextMesh hintText;
	
	public TextMeshParameters stagenameTextParameters;
	public TextMeshParameters hintTextParameters;
	
	private int hintsCount;
	
	public override void Awake()
	{
		ourState = UIController.MenuState.Loading;
		base.Awake();
		// Counts the hint texts once; the hint ids are HINT0 up to HINT(count-1).
		hintsCount = Localizer.Instance.CountTexts("HINT");
	}
	
	void Start()
	{
		// Cache of location is made here because localization is needed before cachin (dont work within awake)
		hintTextParameters = new TextMeshParameters(hintText);
		stagenameTextParameters = new TextMeshParameters(stagenameText);
	}
	
	public  override void Update()
    {
        base.Update();
    }
	
    public override void ShowMenu()
    {
		// Set the stage name.
		Localizer.LocaleParameters p = Localizer.FormatTextMesh(stagenameText, 
							 							    stagenameTextParameters,
							 								StageManager.Instance.GetStageInfo(StageManager.Instance.LoadingStage).StageName);
		
		stagenameText.text = p.translation;
		
        SelectHint();
        base.ShowMenu();
		
        // Hide buttons while we are in this menu		
        Buttons.Hide();
    }
    public override void HideMenu()
    {
        base.HideMenu();		
        
    }
	
    private void SelectHint()
    {
		// Seeding with the current millisecond yields a seed from 0 to 999; r.Next(0) returns 0
		// when there are no hints.
		System.Random r = new System.Random(DateTime.UtcNow.Millisecond);
		Localizer.ResolveDynamicToTextMesh(hintText, hintTextParameters, "HINT" + r.Next(hintsCount));
    }
}
