/*
 * Draws a centred, fixed-size immediate-mode GUI panel with a game-over banner, a scrollable table
 * of string rows and an optional footer. DoGUI has to be called during each OnGUI pass, and
 * scrollPos carries the scroll position from one call to the next.
 */
using System;
using UnityEngine;

public class Scoreboard
{
	public string winner;
	public bool gameOver;
	Vector2 scrollPos = new Vector2(0,0);
	public int sbwidth = 500;
	public int sbheight = 500;
	
	public string[][] table;
	public string footerMessage;

	public void DoGUI ()
	{
		GUILayout.BeginArea(new Rect(Screen.width / 2 - sbwidth / 2, Screen.height / 2 - sbheight / 2, sbwidth, sbheight), GUI.skin.box);
		GUILayout.BeginVertical();
		if (gameOver) {
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label("Game Over");
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			// A null winner is shown as a tie.
			if (winner != null) {
				GUILayout.Label(winner + " wins!");
			} else {
				GUILayout.Label("Game is a tie!");
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
		}
		scrollPos = GUILayout.BeginScrollView(scrollPos);
		GUILayout.BeginVertical();
		for(int l = 0; l < table.Length; l++)
		{
			// Each row splits the width among its own cells, so rows may have different column
			// counts. With sbwidth 500 and 4 cells, each box is (500 - 18) / 4 - 0.85 * 4 = 117.1
			// pixels.
			float width = ((sbwidth - 18) / (float)table[l].Length) - (0.85f * (table[l].Length));
			GUILayout.BeginHorizontal();
			for(int i = 0; i < table[l].Length; i++)
			{
				GUILayout.Box(table[l][i], GUILayout.Width(width));
			}
			GUILayout.EndHorizontal();
		
		}
		GUILayout.EndVertical();
		GUILayout.EndScrollView();	
		
		if(footerMessage != null){
			GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				GUILayout.Label(footerMessage);
				GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
		}
		
		GUILayout.EndVertical();
		GUILayout.EndArea();
		
	}
	
	public string serializeToString(){
		return String.Empty;
	}
	
	public void serializeFromString(string str){}
}
