namespace op
{
	/// <summary>
	/// The column that cPrcList sorts by.
	/// </summary>
	public enum prcListSorting
	{
		cpu,
		name,
		id,
		mem,
		prio,
		file
	}
}
