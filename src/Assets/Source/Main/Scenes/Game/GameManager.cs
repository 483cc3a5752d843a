/*
 * Sets up the game session: _Initialize publishes the instance, creates a GameDatabase, adds a
 * CharacterManager and then builds the Cafe, in that order. Instance stays null until _Initialize
 * runs, and _InitializeCafe creates and initializes the Cafe only when none exists yet.
 */
using UnityEngine;

public class GameManager : Manager 
{
	private static GameManager m_instance = null;
	public  static GameManager Instance { get { return m_instance; } }

	private GameDatabase		m_database;
	private Cafe				m_cafe;

	private float 				m_currentTime;

	public GameDatabase GetDatabase
	{
		get { return m_database; }
	}

	public Cafe GetCafe
	{
		get { return m_cafe; }
	}

	public float CurrentTime
	{
		get { return m_currentTime; }
	}

	protected override bool _HasInitialized()
	{
		return true;
	}

	protected override void _Initialize (params object[] param)
	{
		// Set first, so the managers and Cafe created below can already reach
		// GameManager.Instance.
		m_instance = this;
		m_database = new GameDatabase();
		_InitializeManagers();
		_InitializeCafe();
	}

	protected override void _Update (float dt)
	{
	}

	
	protected override void _Pause ()
	{
	}
	
	protected override void _Unpause ()
	{
	}
		
	protected override void _Dispose ()
	{
	}

	private void _InitializeManagers()
	{
		UtilityLib.CreateManager<CharacterManager>(this);
	}

	private void _InitializeCafe()
	{
		if(m_cafe == null)
		{
			m_cafe = new Cafe();
			m_cafe.Initialize();
		}
	}

	public void ResetManagers()
	{

	}
}
