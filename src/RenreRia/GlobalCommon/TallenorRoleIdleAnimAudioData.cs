namespace RenreRia.GlobalCommon
{
	public class TallenorRoleIdleAnimAudioData
	{
		public string AudioResourceName { get; set; }
		public bool AudioIsLoop { get; set; }
	}
}
