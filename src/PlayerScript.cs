/*
 * Runs one race car, human or AI, in a race that a tagged main object coordinates. Awake registers
 * the car in the shared players list. InitPlayer must run only after every car has registered,
 * because it builds the enemy list from that list; it then places the car on the waypoint chain,
 * applies championship loadout and difficulty, and spawns an overhead HUD for AI cars. Each Update
 * then runs throttled checks: enemy line-of-sight, progress toward the next arbiter checkpoint,
 * stuck or flipped detection, and steering-waypoint advance. Assigning Current_wp always runs
 * CurrentWpChanged, which may schedule a reset and retunes AI engine power. For the human car,
 * Update also drives the incoming-rocket alert label and beep.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerScript : MonoBehaviour {
   /// <summary>
   /// Shared race coordinator found by tag in Awake; its players list is what InitPlayer turns into
   /// the enemies array.
   /// </summary>
   private MainObjectScript m_script;
   public GameObject player_collider;
   /// <summary>
   /// Separate instance of player_collider made in Awake; other cars store it as this car's
   /// enemy_test_collider.
   /// </summary>
   [HideInInspector] public GameObject pl_collider;
   /// <summary>
   /// Update calls ResetPosition whenever the car's world y drops below this value.
   /// </summary>
   public float y_pos_out_of_track_check = -200;
   private AIScript ai;
   private HumanScript human_sc;
   /// <summary>
   /// Next Time.time at which the stuck check runs; each check pushes it forward by
   /// car_locked_period, car_locked_wait or the waypoint's reset delay.
   /// </summary>
   private float car_locked_time;
   public float car_locked_period = 1.0f;
   /// <summary>
   /// Set by the first stuck detection; a second detection in a row starts WaitToReset, and an
   /// upright slow car clears it.
   /// </summary>
   private bool car_locked_confirm;
   public float car_locked_wait = 2.0f;
   private float check_visibility_time;
   public float check_enemies_visibility_period = 0.2f;
   /// <summary>
   /// Offset in the car's local space, added to both ends of each visibility linecast so the line
   /// runs above the car origins.
   /// </summary>
   public Vector3 VisibilityCorrectionYVector = new Vector3(0, 1, 0);
   /// <summary>
   /// Linecasts against every layer except 2, 8 and 10; layer 2 is Unity's Ignore Raycast layer,
   /// where CheckEnemiesVisibility parks this car's own colliders.
   /// </summary>
   private int check_visibility_layer_mask = ~(1 << 2 | 1 << 8 | 1 << 10);
   public LayerMask only_car_layer_mask;
   private int only_track_mask = 1 << 11; // Track layer
   /// <summary>
   /// Steering target that the car chases; a waypoint within radius_wp_sqr moves it along
   /// next_waypoint.
   /// </summary>
   private TrackWaypoint current_wp;
   public TrackWaypoint last_wp;
   /// <summary>
   /// Progress checkpoint, advanced only by CheckArbiterWaypoint and ResetPosition;
   /// CurrentWpChanged and the reset logic measure how far the car has strayed against it.
   /// </summary>
   public TrackWaypoint next_arbiter_wp;
   [HideInInspector] public bool arbiter_lap_enabled = false;
   [HideInInspector] public int arbiter_lap_count;
   [HideInInspector] public float arbiter_lap_time_start;
   [HideInInspector] public float arbiter_race_finish_time = 0.0f;
   public List<float> arbiter_lap_times = new List<float>();
   /// <summary>
   /// Squared horizontal radius, 20 units, within which the arbiter checkpoint counts as reached.
   /// </summary>
   public float arbiter_wp_dist_sqr = 20*20;
   public float arbiter_wp_period = 0.5f;
   private float arbiter_wp_time;
   [HideInInspector] public bool arbiter_allow_drive;
   [HideInInspector] public bool arbiter_race_finished;
   /// <summary>
   /// Squared horizontal radius, 70 units, that limits the line-of-sight search in Localize.
   /// </summary>
   private float localize_max_wp_dist_sqr = 70 * 70;
   private float last_localize_time;
   public float localize_period_time = 1;
   private CarControl m_car;
   [HideInInspector] public Transform center_of_mass;
   public Enemy[] enemies;
   private TrackDataScript track_data;
   /// <summary>
   /// Squared horizontal radius, 4 units, within which the steering waypoint is reached.
   /// </summary>
   public float radius_wp_sqr = 16;
   [HideInInspector] public float distance_to_curent_wp_sqr;
   public bool is_human = false;
   private CarVisuals car_visuals_script;
   [HideInInspector] public RocketShootScript rocket_shoot_script;
   [HideInInspector] public MineDropScript mine_drop_script;
   [HideInInspector] public NitroScript nitro_script;
   [HideInInspector] public PneumaticJumpScript pneumatic_jump_script;
   [HideInInspector] public WeaponsStoreScript weapons_store_script;
   [HideInInspector] public ActiveArmorScript active_armor_script;
   private DynamicDecalShadowScript shadow_script;
   [HideInInspector] public bool weapons_free;
   public GameObject nitro_flame_left;
   public GameObject nitro_flame_right;
   [HideInInspector] public string player_name = "Bob Dylan";
   [HideInInspector] public string player_nationality = "Brasil";
   [HideInInspector] public bool lap_unlocked = true;
   [HideInInspector] public float best_lap = float.PositiveInfinity;
   public int player_position = 0;
   
   public GameObject hud_prefab;
   private GameObject hud;
   [HideInInspector] public Transform target_for_hud;
   private MyUIFollowTarget my_ui_follow_hud;
   public Camera main_camera;
   public MeshRenderer car_mesh_renderer;
   [HideInInspector] public Opponent championship_opponent;
   [HideInInspector] public float damage_dealt;
   private float damage_taken;
   [HideInInspector] public bool is_waiting_to_reset;
   [HideInInspector] public bool break_before_start = true;
   
   /// <summary>
   /// Every object in this car's hierarchy that has a collider, root first, as gathered by
   /// FindColliders.
   /// </summary>
   private List<GameObject> colliders = new List<GameObject>();
   
   /// <summary>
   /// Squared speed, so the stuck check treats speeds below about 2.78 units per second as stopped.
   /// </summary>
   private float speed_val_check_to_reset_sqr = 7.71f;
   
   /// <summary>
   /// The setter runs CurrentWpChanged on every assignment, even of the same waypoint; code that
   /// writes current_wp directly, as Localize does, skips it.
   /// </summary>
   public TrackWaypoint Current_wp {
      get { return current_wp; }
      set {
         current_wp = value;
         CurrentWpChanged();
      }
   }
   
   /// <summary>
   /// Registers with the coordinator before any InitPlayer runs, so each car sees the full players
   /// list; only AI cars fetch CarVisuals, which the human's visibility check writes on its
   /// enemies.
   /// </summary>
   void Awake () {
      GameObject t = GameObject.FindWithTag("main_object");
      m_script = t.GetComponent<MainObjectScript>();
      m_script.players.Add(this);
      rocket_shoot_script = gameObject.GetComponent<RocketShootScript>();
      mine_drop_script = gameObject.GetComponent<MineDropScript>();
      nitro_script = gameObject.GetComponent<NitroScript>();
      pneumatic_jump_script = gameObject.GetComponent<PneumaticJumpScript>();
      weapons_store_script = gameObject.GetComponent<WeaponsStoreScript>();
      active_armor_script = gameObject.GetComponent<ActiveArmorScript>();
      shadow_script = gameObject.GetComponent<DynamicDecalShadowScript>();
      ai = gameObject.GetComponent<AIScript>();
      human_sc = gameObject.GetComponent<HumanScript>();
      if (is_human) {
         m_script.human_player = this;
      }
      else {
         car_visuals_script = gameObject.GetComponent<CarVisuals>();
      }
      // The collider copy is placed at the car's spawn position with a 90 degree yaw and is not
      // parented to the car.
      pl_collider = Instantiate(player_collider, gameObject.transform.position, Quaternion.Euler(0, 90, 0)) as GameObject;
      m_car = gameObject.GetComponent<CarControl>();
      center_of_mass = m_car.CenterOfMass;
      GameObject ui_root = GameObject.FindWithTag("main_ui_root");
      // The alert label is looked up by child name under the UI root; with no UI root it stays
      // unset, and the human branch of Update uses it.
      if (ui_root) alert_rockets_label = ui_root.transform.Find("Rocket alert label").GetComponent<UILabel>();
   }
    
   void OnDestroy () {
      arbiter_lap_times.Clear();
   }
    
   /// <summary>
   /// Sizes enemies as players count minus one and fills it skipping this car, so 4 registered cars
   /// give 3 enemies. Localize must come first: CheckArbiterWaypoint seeds next_arbiter_wp from the
   /// Current_wp it sets, and CheckDistanceToWaypoint reads it.
   /// </summary>
   public void InitPlayer () {
      enemies = new Enemy[m_script.players.Count - 1];
      int i = 0;
      foreach (PlayerScript p_s in m_script.players) {
         if (p_s.gameObject != gameObject) {
            enemies[i] = new Enemy();
            enemies[i].enemy_gameobject = p_s.gameObject;
            enemies[i].enemy_player_script = p_s;
            enemies[i].enemy_test_collider = p_s.pl_collider;
            enemies[i].enemy_trail_script = p_s.gameObject.GetComponent<AerodynamicTrailScript>();
            ++i;
         }
      }
      FindColliders(gameObject.transform);
      track_data = GameObject.FindWithTag("track_data").GetComponent<TrackDataScript>();
      Localize();
      CheckArbiterWaypoint();
      CheckDistanceToWaypoint();
      // Only AI cars get a HUD, and only when a UI root exists; the game camera comes from the
      // human player, so that car must already have registered in Awake.
      if (!is_human && GameObject.FindWithTag("main_ui_root")) {
         hud = Instantiate(hud_prefab, new Vector3(0, 0, 0), new Quaternion()) as GameObject;
         Vector3 t_hud_scale = hud.transform.localScale;
         t_hud_scale.x = 1;
         t_hud_scale.y = 1;
         t_hud_scale.z = 1;
         // Setting parent keeps the world scale, which changes localScale under the UI root, so
         // the scale captured above is forced to 1 and reapplied after parenting.
         hud.transform.parent = GameObject.FindWithTag("main_ui_root").transform;
         hud.transform.localScale = t_hud_scale;
         my_ui_follow_hud = hud.GetComponent<MyUIFollowTarget>();
         my_ui_follow_hud.target = target_for_hud;
         my_ui_follow_hud.uiCamera = GameObject.FindWithTag("ui_camera").GetComponent<Camera>();
         my_ui_follow_hud.gameCamera = MainObjectScript.m_script.human_player.main_camera;
         if (MainMenuControllerScript.championship_data != null) {
            // The label reads as race position, a dot and the name, such as "3. " followed by the
            // opponent's name.
            my_ui_follow_hud.name_label.text = player_position + ". " + championship_opponent.Name;
            my_ui_follow_hud.flag_sprite.spriteName = championship_opponent.Nationality;
         }
         else {
            my_ui_follow_hud.name_label.text = player_position + ". Debug Player";
            my_ui_follow_hud.flag_sprite.spriteName = "Brazil";
         }
      }
      // In championship mode the car takes its name, nationality, paint and loadout from saved
      // data: the player's own data for the human, and championship_opponent for an AI car.
      if (MainMenuControllerScript.championship_data != null) {
         if (is_human) {
            player_name = MainMenuControllerScript.championship_data.name;
            player_nationality = MainMenuControllerScript.championship_data.nationality;
         }
         else {
            player_name = championship_opponent.Name;
            player_nationality = championship_opponent.Nationality;
         }
         if (is_human) {
            Material m = car_mesh_renderer.materials[0];
            
            // Picks the car texture whose asset name equals the saved colour; with no match the
            // material keeps its texture, and with several matches the last one wins.
            for (i = 0; i < MainMenuControllerScript.this_script.car_textures.Length; ++i) {
               if (MainMenuControllerScript.championship_data.color == MainMenuControllerScript.this_script.car_textures[i].name) {
                  m.mainTexture = MainMenuControllerScript.this_script.car_textures[i];
               }
            }
         }
         else {
            SetCarPaintColor();
         }
         if (is_human) {
            WeaponsStoreScript w_s = weapons_store_script;
            // The store is cleared first, so a weapon whose Installed flag is false stays at its
            // reset state, while the upgrade levels and nitro count are copied regardless.
            w_s.ResetWeaponStore();
            ChampionshipData c_d = MainMenuControllerScript.championship_data;
            if (c_d.Installed_rocket_luncher) {
               w_s.has_rocket_luncher = c_d.Has_rocket_luncher;
               w_s.rockets = c_d.Rockets;
            }
            if (c_d.Installed_guidance_rocket_luncher) {
               w_s.has_guidance_rocket_luncher = c_d.Has_guidance_rocket_luncher;
               w_s.guidance_rockets = c_d.Guidance_rockets;
            }
            if (c_d.Installed_mine_ejector) {
               w_s.has_mine_ejector = c_d.Has_mine_ejector;
               w_s.mines = c_d.Mines;
            }
            if (c_d.Installed_timer_mine_ejector) {
               w_s.has_timer_mine_ejector = c_d.Has_timer_mine_ejector;
               w_s.timer_mines = c_d.Timer_mines;
            }
            if (c_d.Installed_enhanced_mine_ejector) {
               w_s.has_enhanced_mine_ejector = c_d.Has_enhanced_mine_ejector;
               w_s.enhanced_mines = c_d.Enhanced_mines;
            }
            if (c_d.Installed_jump_pneumatics) {
               w_s.has_jump_pneumatics = c_d.Has_jump_pneumatics;
               w_s.pneumatic_jumps = c_d.Pneumatic_jumps;
            }
            w_s.nitro_upgrades = c_d.Nitro_upgrades;
            w_s.nitros = c_d.Nitros;
            w_s.engine_upgrades = c_d.Engine_upgrades;
            w_s.tires_upgrades = c_d.Tires_upgrades;
            w_s.active_armor_upgrades = c_d.Active_armor_upgrades;
         }
         else {
            WeaponsStoreScript w_s = weapons_store_script;
            w_s.ResetWeaponStore();
            Opponent o_c = championship_opponent;
            if (o_c.Installed_rocket_luncher) {
               w_s.has_rocket_luncher = o_c.Has_rocket_luncher;
               w_s.rockets = o_c.Rockets;
            }
            if (o_c.Installed_guidance_rocket_luncher) {
               w_s.has_guidance_rocket_luncher = o_c.Has_guidance_rocket_luncher;
               w_s.guidance_rockets = o_c.Guidance_rockets;
            }
            if (o_c.Installed_mine_ejector) {
               w_s.has_mine_ejector = o_c.Has_mine_ejector;
               w_s.mines = o_c.Mines;
            }
            if (o_c.Installed_timer_mine_ejector) {
               w_s.has_timer_mine_ejector = o_c.Has_timer_mine_ejector;
               w_s.timer_mines = o_c.Timer_mines;
            }
            if (o_c.Installed_enhanced_mine_ejector) {
               w_s.has_enhanced_mine_ejector = o_c.Has_enhanced_mine_ejector;
               w_s.enhanced_mines = o_c.Enhanced_mines;
            }
            if (o_c.Installed_jump_pneumatics) {
               w_s.has_jump_pneumatics = o_c.Has_jump_pneumatics;
               w_s.pneumatic_jumps = o_c.Pneumatic_jumps;
            }
            w_s.nitro_upgrades = o_c.Nitro_upgrades;
            w_s.nitros = o_c.Nitros;
            w_s.engine_upgrades = o_c.Engine_upgrades;
            w_s.tires_upgrades = o_c.Tires_upgrades;
            w_s.active_armor_upgrades = o_c.Active_armor_upgrades;
         }
      }
      // Difficulty is the coordinator's debug value unless a championship is running.
      int diff = MainObjectScript.m_script.debug_difficulty;
      if (MainMenuControllerScript.championship_data != null) {
         diff = MainMenuControllerScript.championship_data.difficulty;
      }
      
      // Upgrade levels index GameSettings tables directly. The human gets the raw values, while an
      // AI car's engine, nitro and armor are also multiplied by the table entry for the
      // difficulty, and its aggressiveness comes from difficulty alone.
      if (is_human) {
         m_car.motorPerformancePeak = GameSettings.engine_upgrades[weapons_store_script.engine_upgrades];
         m_car.frontSidewaysGrip = GameSettings.tires_upgrades[weapons_store_script.tires_upgrades];
         m_car.rearSidewaysGrip = GameSettings.tires_upgrades[weapons_store_script.tires_upgrades];
         nitro_script.nitro_motor_performance = GameSettings.nitro_upgrades[weapons_store_script.nitro_upgrades];
         active_armor_script.shield_power = GameSettings.armor_upgrades[weapons_store_script.active_armor_upgrades];
      }
      else {
         m_car.motorPerformancePeak = GameSettings.engine_upgrades[weapons_store_script.engine_upgrades] 
            * GameSettings.difficulty_to_engine[diff];
         m_car.frontSidewaysGrip = GameSettings.tires_upgrades[weapons_store_script.tires_upgrades];
         m_car.rearSidewaysGrip = GameSettings.tires_upgrades[weapons_store_script.tires_upgrades];
         nitro_script.nitro_motor_performance = GameSettings.nitro_upgrades[weapons_store_script.nitro_upgrades]
            * GameSettings.difficulty_to_nitro[diff];
         active_armor_script.shield_power = GameSettings.armor_upgrades[weapons_store_script.active_armor_upgrades]
            * GameSettings.difficulty_to_armor[diff];
         ai.agressiveness = GameSettings.difficulty_to_agressivennes[diff];
      }
      if (is_human && ButtonControlScript.this_script != null) ButtonControlScript.this_script.InitButtons(this);
      if (!is_human) {
         shadow_script.f_d_renderer = FindObjectOfType(typeof(FastDecalsRenderer)) as FastDecalsRenderer;
      }
   }
   
   /// <summary>
   /// Same texture match as the human branch of InitPlayer, keyed by the opponent's Car_color.
   /// </summary>
   private void SetCarPaintColor () {
      Material m = car_mesh_renderer.materials[0];
      for (int i = 0; i < MainMenuControllerScript.this_script.car_textures.Length; ++i) {
         if (championship_opponent.Car_color == MainMenuControllerScript.this_script.car_textures[i].name) {
            m.mainTexture = MainMenuControllerScript.this_script.car_textures[i];
         }
      }
   }
   
   /// <summary>
   /// Rewrites the HUD label after player_position changes; it does nothing for the human car or
   /// for a car without a HUD.
   /// </summary>
   public void UpdateHudName () {
      if (!is_human && my_ui_follow_hud) {
         if (MainMenuControllerScript.championship_data != null) {
            my_ui_follow_hud.name_label.text = player_position + ". " + championship_opponent.Name;
         }
         else {
            my_ui_follow_hud.name_label.text = player_position + ". Debug Player";
         }
      }
   }
   
   /// <summary>
   /// Depth-first walk that adds the node before its children, so colliders[0] is the root whenever
   /// the root has a collider.
   /// </summary>
   private void FindColliders (Transform trans) {
      if (trans.gameObject.collider != null) {
         colliders.Add(trans.gameObject);
      }
      foreach (Transform c_t in trans) {
         FindColliders(c_t);
      }
   }
   
   /// <summary>
   /// Linear scan over this car's collider objects.
   /// </summary>
   public bool IsMyCollider (Collider col) {
      for (int i = 0; i < colliders.Count; ++i) {
         if (colliders[i].collider == col) return true;
      }
      return false;
   }
   
   public void SetCollidersLayer (int l) {
      foreach (GameObject g_o in colliders) {
         g_o.layer = l;
      }
   }
   
   /// <summary>
   /// Returns 0 when the car has no colliders; CheckEnemiesVisibility restores every collider to
   /// this one layer after its linecasts.
   /// </summary>
   public int GetFirstColliderLayer () {
      if (colliders.Count > 0) return colliders[0].layer;
      return 0;
   }
   
   /// <summary>
   /// Each timed check runs once Time.time passes its due time and then reschedules itself one
   /// period ahead.
   /// </summary>
   void Update () {
      if (Time.time > check_visibility_time) {
         CheckEnemiesVisibility();
         check_visibility_time = Time.time + check_enemies_visibility_period;
      }
      if (Time.time > arbiter_wp_time) {
         CheckArbiterWaypoint();
         arbiter_wp_time = Time.time + arbiter_wp_period;
      }
      
      if (transform.position.y < y_pos_out_of_track_check) {
         ResetPosition();
      }
      // Stuck check: the car counts as stuck when it is slow and either a wheel is off the ground
      // or its roll is more than 75 degrees from upright. The first hit rechecks after
      // car_locked_wait; a second hit starts WaitToReset and defers the next check past the reset
      // delay. A fast car leaves the confirm flag unchanged.
      if (Time.time > car_locked_time) {
         car_locked_time = Time.time + car_locked_period;
         if (rigidbody.velocity.sqrMagnitude < speed_val_check_to_reset_sqr) {
            if (CheckIsOneWheelInAir()) {
               if (car_locked_confirm) {
                  car_locked_confirm = false;
                  StartCoroutine(WaitToReset());
                  car_locked_time = Time.time + next_arbiter_wp.wait_to_reset;
               }
               else {
                  car_locked_confirm = true;
                  car_locked_time = Time.time + car_locked_wait;
               }
            }
            else {
               Vector3 appRot = transform.rotation.eulerAngles;
               
               // Euler z lies in 0 to 360, so this range means rolled more than 75 degrees either
               // way: a roll of 90 or 270 matches, while 30 or 330 does not.
               if (appRot.z > 75 && appRot.z < 285) {
                  if (car_locked_confirm) {
                     car_locked_confirm = false;
                     StartCoroutine(WaitToReset());
                     car_locked_time = Time.time + next_arbiter_wp.wait_to_reset;
                  }
                  else {
                     car_locked_confirm = true;
                     car_locked_time = Time.time + car_locked_wait;
                  }
               }
               else {
                  car_locked_confirm = false;
               }
            }
         }
      }
      
      if (!debug_drive) {
         CheckDistanceToWaypoint();
         // A negative result means the car moves away from its steering waypoint; Localize then
         // re-picks a target, at most once per localize_period_time.
         if (CheckSpeedToWaypoint() < 0 && arbiter_allow_drive) DoLocalize();
      }
      
      if (is_human) {
         // Human only: the label and the beep loop follow whether any rocket is in the alert list.
         if (alert_rockets.Count > 0) {
            alert_rockets_label.gameObject.SetActive(true);
            StartPlayAlertBeep();
         }
         else {
            alert_rockets_label.gameObject.SetActive(false);
            StopPlayAlertBeep();
         }
      }
   }
   
   /// <summary>
   /// True when any of the four wheels reports not grounded.
   /// </summary>
   public bool CheckIsOneWheelInAir () {
      if (!m_car.WheelFL.m_grounded || !m_car.WheelFR.m_grounded
         || !m_car.WheelRL.m_grounded || !m_car.WheelRR.m_grounded) 
      {
         return true;
      }
      return false;
   }
   
   public float CheckSpeedToWaypoint () {
      return CheckSpeedToPoint(Current_wp.position);
   }
   
   /// <summary>
   /// Horizontal unit direction to the point dotted with the full velocity; driving at 10 units per
   /// second straight at the point gives 10, straight away gives -10, and a point directly above or
   /// below gives 0 because the direction normalizes to zero.
   /// </summary>
   public float CheckSpeedToPoint (Vector3 pos) {
      Vector3 n_v = pos - transform.position;
      n_v.y = 0;
      n_v.Normalize();
      return Vector3.Dot(n_v, rigidbody.velocity);
   }
   
   public bool debug_drive;
   
   /// <summary>
   /// Uses horizontal distance only, and moves at most one waypoint per call even if the next
   /// waypoint is also within the radius.
   /// </summary>
   public void CheckDistanceToWaypoint () {
      if (debug_drive) return;
      Vector3 n_v = transform.position - Current_wp.position;
      n_v.y = 0;
      distance_to_curent_wp_sqr = n_v.sqrMagnitude;
      if (distance_to_curent_wp_sqr < radius_wp_sqr)
         Current_wp = Current_wp.next_waypoint;
   }
   
   /// <summary>
   /// While the waypoint before w is flagged reset_on_next_wp, w and next_arbiter_wp advance
   /// together, up to four steps. The car is then stopped, turned along the tangent of the waypoint
   /// before w, and placed on it. Example: when only next_arbiter_wp's previous waypoint is
   /// flagged, w becomes next_arbiter_wp.next_waypoint and the car lands on the old
   /// next_arbiter_wp.
   /// </summary>
   public void ResetPosition () {
      TrackWaypoint w = next_arbiter_wp;
      if (w.prev_waypoint.reset_on_next_wp) {
         w = w.next_waypoint;
         next_arbiter_wp = next_arbiter_wp.next_waypoint;
         if (w.prev_waypoint.reset_on_next_wp) {
            w = w.next_waypoint;
            next_arbiter_wp = next_arbiter_wp.next_waypoint;
            if (w.prev_waypoint.reset_on_next_wp) {
               w = w.next_waypoint;
               next_arbiter_wp = next_arbiter_wp.next_waypoint;
               if (w.prev_waypoint.reset_on_next_wp) {
                  w = w.next_waypoint;
                  next_arbiter_wp = next_arbiter_wp.next_waypoint;
               }
            }
         }
      }
      // Linear and then angular velocity are zeroed component by component so the car does not
      // carry motion into the new spot.
      Vector3 vel = rigidbody.velocity;
      vel.y = 0;
      vel.x = 0;
      vel.z = 0;
      rigidbody.velocity = vel;
      vel = rigidbody.angularVelocity;
      vel.y = 0;
      vel.x = 0;
      vel.z = 0;
      rigidbody.angularVelocity = vel;
      Quaternion q = transform.rotation;
      q.SetLookRotation(w.prev_waypoint.tangential_v, Vector3.up);
      transform.rotation = q;
      transform.position = w.prev_waypoint.position;
      // Goes through the property, so CurrentWpChanged runs for the new target.
      Current_wp = w;
   }
   
   /// <summary>
   /// Each enemy counts as visible only if the linecast's first hit belongs to that enemy, matched
   /// on the hit object or up to two parents above it. When the line hits nothing, visible and
   /// human_sees_me keep their previous values.
   /// </summary>
   private void CheckEnemiesVisibility () {
      
      RaycastHit hit;
      
      Vector3 t_v3 = gameObject.transform.position + gameObject.transform.TransformDirection(VisibilityCorrectionYVector);
      
      int t_l = GetFirstColliderLayer();
      // Moves this car's own colliders to layer 2 for the linecasts and restores them afterward,
      // so its own body cannot be the first hit.
      SetCollidersLayer(2); // ignore raycasts
      
      foreach (Enemy e in enemies) {
         Vector3 e_v3 = e.enemy_gameobject.transform.position + e.enemy_gameobject.transform.TransformDirection(VisibilityCorrectionYVector);
         if (Physics.Linecast(t_v3, e_v3, out hit, check_visibility_layer_mask)) {
            GameObject hit_go = hit.collider.gameObject;
            if (hit_go.transform.parent != null) hit_go = hit_go.transform.parent.gameObject;
            if (hit_go.transform.parent != null) hit_go = hit_go.transform.parent.gameObject;
            if (hit_go == e.enemy_gameobject) {
               e.visible = true;
               e.angle_to_enemy = GetAngleToTarget(e.enemy_gameobject.transform.position);
               if (is_human) e.enemy_player_script.car_visuals_script.human_sees_me = true;
            }
            else {
               e.visible = false;
               if (is_human) e.enemy_player_script.car_visuals_script.human_sees_me = false;
            }
         }
      }
      
      SetCollidersLayer(t_l);
   }
   
   public float GetAngleToTarget (Vector3 pos) {
      return GetAngleToTarget(pos, false);
   }
   
   /// <summary>
   /// Returns a signed horizontal angle from 0 to 180: positive when the target is to the right,
   /// because in Unity Cross(forward, right) points up, so a target directly right gives 90 and
   /// directly left gives -90. A zero cross product returns 0, and that includes a target exactly
   /// behind.
   /// </summary>
   public float GetAngleToTarget (Vector3 pos, bool backward) {
      Vector3 n_v = pos - transform.position;
      Vector3 fwd;
      if (backward)
         fwd = -transform.forward;
      else
         fwd = transform.forward;
      n_v.y = 0;
      fwd.y = 0;
      float angle = Vector3.Angle(n_v, fwd);
      Vector3 cross = Vector3.Cross(fwd, n_v);
      float dot = Vector3.Dot(cross, Vector3.up);
      if (dot < 0) {
         angle = -angle;
      }
      else if (dot == 0) {
         angle = 0;
      }
      return angle;
   }
   
   /// <summary>
   /// Throttled entry point to Localize.
   /// </summary>
   public void DoLocalize () {
      if (last_localize_time + localize_period_time < Time.time) {
         last_localize_time = Time.time;
         Localize();
      }
   }
   
   /// <summary>
   /// Re-picks the steering target. If an arbiter checkpoint exists, it is written straight into
   /// current_wp without CurrentWpChanged. Otherwise the nearest waypoint within 70 horizontal
   /// units and with no Track-layer geometry in between is chosen; if none qualifies, the nearest
   /// waypoint overall is used.
   /// </summary>
   public void Localize () {
      if (debug_drive) return;
      TrackWaypoint p_tw = null;
      float best_dist = float.PositiveInfinity;
      
      // This may start WaitToReset when track geometry hides both the checkpoint and the waypoint
      // before it; it runs before the early return below.
      CheckISeeArbiterWpORPrevWp();
      if (next_arbiter_wp != null) {
         current_wp = next_arbiter_wp;
         return;
      }
      
      foreach (TrackWaypoint w in track_data.waypoints) {
         Vector3 flat_offset;
         flat_offset.y = 0;
         flat_offset.x = transform.position.x - w.position.x;
         flat_offset.z = transform.position.z - w.position.z;
         if (flat_offset.sqrMagnitude > localize_max_wp_dist_sqr) continue;
         
         float dist = (transform.position - w.position).sqrMagnitude;
         if (dist < best_dist) {
            // Raycast test if don't see - curr wp
            if (!Physics.Linecast(center_of_mass.position, w.position, only_track_mask)) {
               best_dist = dist;
               p_tw = w;
            }
         }
      }
      
      // Backup
      if (p_tw == null) {
         best_dist = float.PositiveInfinity;
         foreach (TrackWaypoint w in track_data.waypoints) {
            float dist = (transform.position - w.position).sqrMagnitude;
            if (dist < best_dist) {
               best_dist = dist;
               p_tw = w;
            }
         }
      }
      
      TrackWaypoint prev = p_tw.prev_waypoint;
      TrackWaypoint next = p_tw.next_waypoint;
      
      // p1 and p2 are the car's projections onto the line from prev to p_tw and the line from p_tw
      // to next.
      Vector3 v1 = p_tw.position - prev.position;
      v1.Normalize();
      Vector3 p1 = prev.position + v1 * Vector3.Dot(v1, transform.position - prev.position);
      v1 = next.position - p_tw.position;
      v1.Normalize();
      Vector3 p2 = p_tw.position + v1 * Vector3.Dot(v1, transform.position - p_tw.position);
      
      // With t as the projected distance from prev along a segment of length L, the three tests
      // together reduce to 0 < t < L. Example: prev (0,0,0), p_tw (10,0,0), car (4,0,3) gives t =
      // 4, so p_tw becomes the target.
      Vector3 dc1 = (p_tw.position - prev.position);
      Vector3 dc2 = (p_tw.position - p1);
      Vector3 dc3 = dc1 + dc2;
      bool b1 = false;
      if (dc3.sqrMagnitude > dc1.sqrMagnitude) {
         if (dc3.sqrMagnitude < (dc1 * 2).sqrMagnitude) {
            if ((dc1 + dc2).sqrMagnitude > (dc1 - dc2).sqrMagnitude) {
               b1 = true;
               Current_wp = p_tw;
            }
         }
      }
      
      // The same test on the next segment runs second, so when the car projects inside both
      // segments, next wins.
      dc1 = (next.position - p_tw.position);
      dc2 = (next.position - p2);
      dc3 = dc1 + dc2;
      bool b2 = false;
      if (dc3.sqrMagnitude > dc1.sqrMagnitude) {
         if (dc3.sqrMagnitude < (dc1 * 2).sqrMagnitude) {
            if ((dc1 + dc2).sqrMagnitude > (dc1 - dc2).sqrMagnitude) {
               b2 = true;
               Current_wp = next;
            }
         }
      }
      
      // If the car projects inside neither segment, the previous target is kept in last_wp and
      // next is chosen.
      if (!b1 && !b2) {
         last_wp = Current_wp;
         Current_wp = next;
      }
   }
   
   /// <summary>
   /// The first call copies Current_wp as the checkpoint. Later calls advance it by one waypoint
   /// once the car is within 20 horizontal units, comparing x and z as a Vector2. Reaching a
   /// waypoint whose order is 1 sets arbiter_lap_enabled.
   /// </summary>
   private void CheckArbiterWaypoint () {
      if (debug_drive) return;
      if (next_arbiter_wp == null) {
         next_arbiter_wp = Current_wp;
         if (next_arbiter_wp.order == 1) arbiter_lap_enabled = true;
      }
      else {
         Vector2 t_p;
         t_p.x = transform.position.x;
         t_p.y = transform.position.z;
         Vector2 n_p;
         n_p.x = next_arbiter_wp.position.x;
         n_p.y = next_arbiter_wp.position.z;
         if ((t_p-n_p).sqrMagnitude < arbiter_wp_dist_sqr) {
            next_arbiter_wp = next_arbiter_wp.next_waypoint;
            if (next_arbiter_wp.order == 1) arbiter_lap_enabled = true;
         }
      }
   }
   
   /// <summary>
   /// Armor reduces the damage only when at least one armor upgrade is owned; the reduced amount is
   /// both accumulated and returned.
   /// </summary>
   public float DamageTaken (float damage) {
      if (weapons_store_script.active_armor_upgrades > 0) damage = active_armor_script.DamageTaken(damage);
      damage_taken += damage;
      return damage;
   }
   
   /// <summary>
   /// A new target that is not the checkpoint or either of its neighbours means the car has
   /// strayed, so a reset is scheduled unless one is already pending.
   /// </summary>
   private void CurrentWpChanged () {
      if (next_arbiter_wp != null && Current_wp != next_arbiter_wp && Current_wp != next_arbiter_wp.prev_waypoint 
         && Current_wp != next_arbiter_wp.next_waypoint && !is_waiting_to_reset) StartCoroutine(WaitToReset());
      int diff = MainObjectScript.m_script.debug_difficulty;
      if (MainMenuControllerScript.championship_data != null) {
         diff = MainMenuControllerScript.championship_data.difficulty;
      }
      // AI only: on waypoints flagged equal_ai_chances the difficulty multiplier is dropped. While
      // nitro is active, the value goes into nitro_script.backup_performance instead of the motor.
      if (!is_human) {
         if (weapons_store_script.nitro_upgrades > 0 && nitro_script.using_nitro) {
            if (current_wp != null && current_wp.equal_ai_chances) {
               nitro_script.backup_performance = GameSettings.engine_upgrades[weapons_store_script.engine_upgrades];
            }
            else {
               nitro_script.backup_performance = GameSettings.engine_upgrades[weapons_store_script.engine_upgrades]
                  * GameSettings.difficulty_to_engine[diff];
            }
         }
         else if (current_wp != null && current_wp.equal_ai_chances) {
            m_car.motorPerformancePeak = GameSettings.engine_upgrades[weapons_store_script.engine_upgrades];
         }
         else {
            m_car.motorPerformancePeak = GameSettings.engine_upgrades[weapons_store_script.engine_upgrades] 
               * GameSettings.difficulty_to_engine[diff];
         }
      }
   }
   
   /// <summary>
   /// The flag lets only one wait be pending at a time; the delay is read from the checkpoint when
   /// the wait starts, not when it ends.
   /// </summary>
   public IEnumerator WaitToReset() {
      if (is_waiting_to_reset) yield break;
      is_waiting_to_reset = true;
      yield return new WaitForSeconds(next_arbiter_wp.wait_to_reset);
      is_waiting_to_reset = false;
      ResetPosition();
   }
   
   /// <summary>
   /// Schedules a reset only when both linecasts hit Track-layer geometry, meaning the track hides
   /// both the checkpoint and the waypoint before it.
   /// </summary>
   private void CheckISeeArbiterWpORPrevWp () {
      if (debug_drive) return;
      if (next_arbiter_wp == null) return;
      if (is_waiting_to_reset) return;
      if (!Physics.Linecast(center_of_mass.position, next_arbiter_wp.position, only_track_mask)) return;
      if (!Physics.Linecast(center_of_mass.position, next_arbiter_wp.prev_waypoint.position, only_track_mask)) return;
      if (!is_waiting_to_reset) StartCoroutine(WaitToReset());
   }
   
   private List<RocketScript> alert_rockets = new List<RocketScript>();
   
   private UILabel alert_rockets_label;
   
   public AudioSource alert_rockets_beep;
   
   public float alert_rockets_max_dist_sqr;
   
   
   /// <summary>
   /// Only the human car tracks incoming rockets; adding a rocket already in the list is ignored.
   /// </summary>
   public void AddAlertRocket (RocketScript r) {
      if (!is_human) return;
      if (alert_rockets.Contains(r)) return;
      alert_rockets.Add(r);
   }
   
   public void RemoveAlertRocket (RocketScript r) {
      if (!is_human) return;
      if (alert_rockets.Contains(r)) {
         alert_rockets.Remove(r);
      }
   }
   
   private bool is_playing_beep;
   
   // Counts the beep loops started; only the newest one goes on.
   private int beep_loop;
   
   private void StartPlayAlertBeep () {
      if (!is_playing_beep) {
         is_playing_beep = true;
         StartCoroutine(PlayAlertBeep(++beep_loop));
      }
   }
   
   private void StopPlayAlertBeep () {
      // This only clears the flag. A wait that is already running ends after its current delay
      // without scheduling another beep, also when a newer loop has started meanwhile.
      is_playing_beep = false;
   }
   
   /// <summary>
   /// Beeps once, then waits 0.1 s when the nearest rocket is on top of the car, rising linearly in
   /// squared distance to 0.5 s at alert_rockets_max_dist_sqr or beyond. A rocket at half the
   /// maximum squared distance gives 0.3 s. An empty list ends the loop and clears the flag, so
   /// Update can start a new one.
   /// </summary>
   private IEnumerator PlayAlertBeep (int loop) {
      alert_rockets_beep.Play();
      if (alert_rockets.Count == 0) {
         is_playing_beep = false;
      }
      else {
         float dist = (alert_rockets[0].transform.position - transform.position).sqrMagnitude;
         for (int i = 0; i < alert_rockets.Count; ++i) {
            float d = (alert_rockets[i].transform.position - transform.position).sqrMagnitude;
            if (dist > d) dist = d;
         }
         float max_p = 0.5f;
         float min_p = 0.1f;
         float dist_to_one = dist / alert_rockets_max_dist_sqr;
         if (dist_to_one > 1) dist_to_one = 1;
         float wait = Mathf.Lerp(min_p, max_p, dist_to_one);
         yield return new WaitForSeconds(wait);
         if (is_playing_beep && loop == beep_loop) StartCoroutine(PlayAlertBeep(loop));
      }
   }
}
