/*
 * Mirrors the current championship equipment on the menu car model. Install, ammo and
 * instance-replacement notifications from ChampionshipData all lead to UpdateCarEquipmentVisuals.
 * That method reads MainMenuControllerScript.championship_data and sets launcher and mine ejector
 * visibility, their textures, the fake ammo props, the car paint texture and the paint button
 * sprite.
 */
using UnityEngine;

public class ChampionshipWireScript : MonoBehaviour {

	public GameObject Rocket_luncher;
	public MeshRenderer Rocket_luncher_mesh_renderer;

	public GameObject Mine_ejector;
	public MeshRenderer Static_mine_ejector_mesh_renderer;
	public MeshRenderer Rotated_mine_ejector_mesh_renderer;

	public GameObject Fake_rocket;
	public GameObject Fake_guidance_rocket;
	public GameObject Fake_mine;
	public GameObject Fake_timer_mine;
	public GameObject Fake_enhanced_mine;

	public Texture Rocket_luncher_texture;
	public Texture Guidance_rocket_luncher_texture;
	public Texture Mine_ejector_texture;
	public Texture Enhanced_mine_ejector_texture;
	public Texture Timer_mine_ejector_texture;

	public MeshRenderer car_mesh_renderer;

	// Use this for initialization
	void Start () {
		// The static subscription catches instances created later. The instance subscriptions and
		// first redraw happen only if an instance already exists.
		ChampionshipData.ChampionshipDataChangedHandler += ChampionshipDataReplaced;
		if (MainMenuControllerScript.championship_data != null)
		{
			MainMenuControllerScript.championship_data.HandleInstalledItemChanged += SomethingWasInstalled;
			MainMenuControllerScript.championship_data.HandleAmmoBought += AmmoWasBought;
			UpdateCarEquipmentVisuals();
		}
	}

	/// <summary>
	/// Attaches to the new instance's notifications so later changes redraw the car. It does not
	/// redraw right away.
	/// </summary>
	public void ChampionshipDataReplaced(ChampionshipData championship_data)
	{
        championship_data.HandleInstalledItemChanged += SomethingWasInstalled;
        championship_data.HandleAmmoBought += AmmoWasBought;
    }

	public void SomethingWasInstalled()
	{
		UpdateCarEquipmentVisuals();
	}
	
	public void AmmoWasBought()
	{
		UpdateCarEquipmentVisuals();
	}
	
	private void UpdateCarEquipmentVisuals()
	{
		// The plain launcher takes priority: if both launcher flags were true, the plain texture
		// and rocket prop would be used. A fake round shows only when the matching ammo count is
		// above zero.
		if ( MainMenuControllerScript.championship_data.Installed_rocket_luncher
		     || MainMenuControllerScript.championship_data.Installed_guidance_rocket_luncher )
		{
			Rocket_luncher.SetActive(true);
			if ( MainMenuControllerScript.championship_data.Installed_rocket_luncher )
			{
				Rocket_luncher_mesh_renderer.materials[0].SetTexture(0, Rocket_luncher_texture);
				if ( MainMenuControllerScript.championship_data.Rockets > 0 )
					Fake_rocket.SetActive(true);
				else
					Fake_rocket.SetActive(false);
				Fake_guidance_rocket.SetActive(false);
			}
			else
			{
				Rocket_luncher_mesh_renderer.materials[0].SetTexture(0, Guidance_rocket_luncher_texture);
				if ( MainMenuControllerScript.championship_data.Guidance_rockets > 0 )
					Fake_guidance_rocket.SetActive(true);
				else
					Fake_guidance_rocket.SetActive(false);
				Fake_rocket.SetActive(false);
			}
		}
		else
		{
			Rocket_luncher.SetActive(false);
			Fake_rocket.SetActive(false);
			Fake_guidance_rocket.SetActive(false);
		}

		// All three mine props are hidden first, and each ejector branch below can only turn its
		// own prop on.
		Fake_mine.SetActive(false);
		Fake_enhanced_mine.SetActive(false);
		Fake_timer_mine.SetActive(false);
		
		if ( MainMenuControllerScript.championship_data.Installed_mine_ejector
		     || MainMenuControllerScript.championship_data.Installed_enhanced_mine_ejector
		     || MainMenuControllerScript.championship_data.Installed_timer_mine_ejector )
		{
			Mine_ejector.SetActive(true);
			if ( MainMenuControllerScript.championship_data.Installed_mine_ejector )
			{
				Static_mine_ejector_mesh_renderer.materials[0].SetTexture(0, Mine_ejector_texture);
				Rotated_mine_ejector_mesh_renderer.materials[0].SetTexture(0, Mine_ejector_texture);
				Rotated_mine_ejector_mesh_renderer.materials[1].SetTexture(0, Mine_ejector_texture);
				if ( MainMenuControllerScript.championship_data.Mines > 0 )
					Fake_mine.SetActive(true);
			}
			// The three ejector checks are separate ifs, not else-ifs. If more than one flag were
			// true, the last matching block would set the final texture, with enhanced winning
			// over timer and timer over plain.
			if ( MainMenuControllerScript.championship_data.Installed_timer_mine_ejector )
			{
				Static_mine_ejector_mesh_renderer.materials[0].SetTexture(0, Timer_mine_ejector_texture);
				Rotated_mine_ejector_mesh_renderer.materials[0].SetTexture(0, Timer_mine_ejector_texture);
				Rotated_mine_ejector_mesh_renderer.materials[1].SetTexture(0, Timer_mine_ejector_texture);
				if ( MainMenuControllerScript.championship_data.Timer_mines > 0 )
					Fake_timer_mine.SetActive(true);
			}
			if ( MainMenuControllerScript.championship_data.Installed_enhanced_mine_ejector )
			{
				Static_mine_ejector_mesh_renderer.materials[0].SetTexture(0, Enhanced_mine_ejector_texture);
				Rotated_mine_ejector_mesh_renderer.materials[0].SetTexture(0, Enhanced_mine_ejector_texture);
				Rotated_mine_ejector_mesh_renderer.materials[1].SetTexture(0, Enhanced_mine_ejector_texture);
				if ( MainMenuControllerScript.championship_data.Enhanced_mines > 0 )
					Fake_enhanced_mine.SetActive(true);
			}
		}
		else
		{
			Mine_ejector.SetActive(false);
		}

		// Paint is matched by comparing the saved color string, e.g. "paint_blue", with each
		// texture's name. With no match the material keeps its texture and paint_index stays 0.
		Material mat = car_mesh_renderer.materials[0];
		int paint_index = 0;
		for ( int i = 0; i < MainMenuControllerScript.this_script.car_textures.Length; i++ )
		{
			if (MainMenuControllerScript.championship_data.color == MainMenuControllerScript.this_script.car_textures[i].name )
			{
				mat.mainTexture = MainMenuControllerScript.this_script.car_textures[i];
				paint_index = i;
				break;
			}
		}
		
		// The paint button's current and normal sprite both take the name at the matched index, so
		// paint_button_sprite_names must have at least as many entries as car_textures.
		MainMenuControllerScript.this_script.paint_button_sprite.spriteName = MainMenuControllerScript.this_script.paint_button_sprite_names[paint_index];
		MainMenuControllerScript.this_script.paint_button_sprite.gameObject.GetComponent<UIButton>().normalSprite
			= MainMenuControllerScript.this_script.paint_button_sprite_names[paint_index];
	}


	/// <summary>
	/// Detaches from the static handler and from whichever instance is current when the object is
	/// destroyed.
	/// </summary>
	void OnDestroy ()
	{
		ChampionshipData.ChampionshipDataChangedHandler -= ChampionshipDataReplaced;
		if (MainMenuControllerScript.championship_data != null)
		{
			MainMenuControllerScript.championship_data.HandleInstalledItemChanged -= SomethingWasInstalled;
			MainMenuControllerScript.championship_data.HandleAmmoBought -= AmmoWasBought;
		}
	}
	
}
