/*
 * Draws a randomly placed window into a noise texture and jumps to a new spot once at least
 * interval seconds have passed. Update advances the timer, and Draw, called in a GUI pass, clips
 * the texture to rect.
 */
using UnityEngine;

public class StaticNoise {
	float timer = 0;
	public float interval = 0.2f;
	Vector2 offset = new Vector2(0,0);
	
	public void Update(float deltaTime)
	{
		timer += deltaTime;
	}
	
	public void Draw(Rect rect, Texture noiseTexture)
	{
		GUI.BeginGroup(rect);
		if(timer >= interval){
			// Negative offsets of up to the texture size minus the rect size keep the visible
			// window inside the texture.
			offset.x = -Random.Range(0,noiseTexture.width - rect.width);
			offset.y = -Random.Range(0,noiseTexture.height - rect.height);
			timer = 0;
		}
		GUI.DrawTexture(new Rect(offset.x,offset.y,noiseTexture.width,noiseTexture.height),noiseTexture);
		GUI.EndGroup();
	}
}
