// A beat that DetermineRhythmEqualspacedBranches found: when, and by how much it passed the threshold.
public class beat
{
	public float time;

	public float strength;
}
