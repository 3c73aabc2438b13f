using ZenleRix;
using UnityEngine;

public class VersionManager : Singleton<VersionManager> 
{
    private string workingBranch;
    private string workingVersion;
	private Stage workingStage;

	public string WorkingBranch {
		get { return workingBranch;
		}
	}

	public string WorkingVersion {
		get { return workingVersion;
		}
	}

	public Stage WorkingStage {
		get { return workingStage;
		}
	}

    public static void LoadBuildInfo()
    {
    	if(BuildInfo.instance == null )
    	{
    	    // Loads the BuildInfo prefab from Resources so that its Awake registers the instance.
    	    Instantiate(Resources.Load("BuildInfo"));
		}
    }

	protected override void Awake()
	{
		base.Awake ();
		// The values are copied once here, so later edits to BuildInfo are not seen.
		if( BuildInfo.instance == null )
		{
		    GameObject buildInfo = Instantiate(Resources.Load("BuildInfo")) as GameObject;
			workingVersion = buildInfo.GetComponent<BuildInfo>().version;
			workingBranch = buildInfo.GetComponent<BuildInfo>().branch;
			workingStage = buildInfo.GetComponent<BuildInfo>().stage;
		}
		else
		{
			workingVersion = BuildInfo.instance.version;
			workingBranch = BuildInfo.instance.branch;
			workingStage = BuildInfo.instance.stage;
		}
	}

    /// <summary>
    /// Get the version difference between to x.x.x strings of 3 pieced version based vesion numbers.
    /// </summary>
    /// <param name="version1">First version string</param>
    /// <param name="version2">Second version string</param>
    /// <returns>Returns a 0 if both are equal, 1 if the first string is higher, and -1 if the second string is higher</returns>
    public static int CompareVersion(string version1, string version2)
    {
        // Parts compare as numbers, not text: "1.10.0" against "1.9.3" gives 1.
        string[] v1 = version1.Split( new char[]{ '.' } );
        string[] v2 = version2.Split( new char[]{ '.' } );
        if (v1.Length != 3 || v2.Length != 3)
        {
            // Any string that does not split into exactly three parts is reported as equal.
            return 0;
        }

        for (int i = 0; i < v1.Length; i++)
        {
            // A non-numeric part such as "0-beta" throws FormatException, and a null version
            // throws NullReferenceException.
            if (int.Parse(v1[i]) < int.Parse(v2[i]))
            {
                return -1;
            }
            else if (int.Parse(v1[i]) > int.Parse(v2[i]))
            {
                return 1;
            }
        }

        return 0;
    }
}
