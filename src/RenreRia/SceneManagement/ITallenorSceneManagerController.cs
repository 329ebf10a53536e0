namespace RenreRia.SceneManagement
{
	public interface ITallenorSceneManagerController
	{
		bool MusicIsOn { get; set; }
		
		/// <summary>
		/// A scene's PlayEnd hands the switch to the next scene over to the controller.
		/// </summary>
		void SceneManagerPlayEnded();
	}
}
