/*
 * Serializable settings for objective groups and single objectives; ObjectiveInfo.type picks the
 * Obj class through the factory and forms the localization keys.
 */
using System;
using Zenject;

[Serializable]
public class ObjectiveGroupInfo : ComponentInfo {
	public string Description;
	public string groupid;
	public string waitfor;
	public string helpimage;
	public int helpimagecount = 1;
	public string[] UnlockButtons;
	public string OutroText;
	public string IntroText;
	public int WaitForSeconds;
	/// <summary>
	/// -1 means no tutorial analytics step is sent on completion.
	/// </summary>
	public int tutorialnum = -1;
	public bool bonus;
	public string Icon;
}
[Serializable]
public class ObjectiveInfo : ComponentInfo {
	public string type;
	public string groupid;
	public string ObjectType;
	public string TaskGroup;
	public int Target;
	public int AdditionalParameter;
}
