using UnityEngine;
using Xunit;

public class AxisStepTests : CombatTest
{
	[Fact]
	public void TheStartsHeldAxisWalksAMatchsPlayerAndLettingGoStopsIt()
	{
		Match();
		Vector3 start = Me.transform.position;
		Program.Run("axis:Vertical=1");
		Program.Run("1");
		Vector3 walked = Me.transform.position;
		Assert.True(Vector3.Distance(start, walked) > 1f);
		Program.Run("0.5");
		walked = Me.transform.position;
		Program.Run("1");
		Assert.True(Vector3.Distance(walked, Me.transform.position) < 0.1f, "still moving: " + Vector3.Distance(walked, Me.transform.position));
	}
}
