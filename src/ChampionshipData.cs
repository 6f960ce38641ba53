/*
 * Holds one player's championship state: score, cash, ammo counts, owned and installed equipment,
 * upgrade levels, stats and the opponent list. A new instance makes itself
 * MainMenuControllerScript.championship_data and then calls the static
 * ChampionshipDataChangedHandler, so listeners can attach to the new instance's own notifications.
 * InstallEquipmentInSlot and Load raise HandleInstalledItemChanged after they change equipment
 * state, and AmmoBought raises HandleAmmoBought. Save writes every persisted field under its own
 * key and needs opponents_list to be set. The static Load reads those keys back into an existing
 * instance, so handlers already attached to that instance stay in place.
 */
using System.Collections.Generic;

public class ChampionshipData {

    //jak będzie trzeba to dodajemy tu nowe dane
    //i jako typ delegata nowe wyliczenie

    //jakieś pola i właściwości, które informują o tym co obecnie jest 
    //zainstalowane
    public delegate void ChampionshipDataChangedDelegate(ChampionshipData championship_data);

    //score
    public int points;

    //ile razy zostało wygranych gier w ostatnim championship
    public int wins;

    //ilość amunicji, wszystkie te properties są w zasadzie tutaj trzymane
    //jako int, int? Tyle ile tego jest u użytkownika
    public int	Rockets				{ get; set; }
    public int	Guidance_rockets	{ get; set; }
    public int	Mines				{ get; set; }
    public int	Enhanced_mines		{ get; set; }
    public int	Timer_mines			{ get; set; }
    public int	Nitros				{ get; set; }
    public int	Pneumatic_jumps		{ get; set; }
    
    //bool, true when player have the item
    public bool	Has_rocket_luncher			{ get; set; }
    public bool	Has_guidance_rocket_luncher	{ get; set; }
    public bool	Has_mine_ejector			{ get; set; }
    public bool	Has_enhanced_mine_ejector	{ get; set; }
    public bool	Has_timer_mine_ejector		{ get; set; }
    public bool	Has_jump_pneumatics			{ get; set; }

    //bool true when item is installed
    public bool	Installed_rocket_luncher			{ get; set; }
    public bool	Installed_guidance_rocket_luncher	{ get; set; }
    public bool	Installed_mine_ejector				{ get; set; }
    public bool	Installed_enhanced_mine_ejector		{ get; set; }
    public bool	Installed_timer_mine_ejector		{ get; set; }
    /// <summary>
    /// InstallEquipmentInSlot neither sets nor clears this flag, and nothing shown owns a matching
    /// Has_ flag, so it changes only through the setter or Load.
    /// </summary>
    public bool	Installed_NOS_instalation			{ get; set; }
    public bool	Installed_jump_pneumatics			{ get; set; }

    /// <summary>
    /// Upgrade levels are plain counters with no upper bound in this class; Save and Load store
    /// each one under its own key.
    /// </summary>
    public int	Engine_upgrades				{ get; set; }
    public int	Tires_upgrades				{ get; set; }
    public int	Nitro_upgrades				{ get; set; }
    public int	Active_armor_upgrades		{ get; set; }
    //delegate
    public delegate void AmmoWasBought();
    /// <summary>
    /// This is a public delegate field, not an event, so code holding the instance can invoke it or
    /// overwrite it with "=". AmmoBought is the raise point, and ClearEvents empties it.
    /// </summary>
    public AmmoWasBought HandleAmmoBought;
    public delegate void InstalledItemChanged();
    /// <summary>
    /// Raised at the end of InstallEquipmentInSlot and Load, after all installed flags and slots
    /// hold their final values.
    /// </summary>
    public event InstalledItemChanged HandleInstalledItemChanged;
    public bool championship_mode = true;
    /// <summary>
    /// Load passes this count to Opponent.LoadOpponents, so it decides how many opponents are
    /// rebuilt from a save.
    /// </summary>
    public int	opponents_count = 7;
    /// <summary>
    /// Each slot holds the name of a Has_ property, e.g. "Has_rocket_luncher"; the constructor sets
    /// both slots to an empty string, meaning no item.
    /// </summary>
    public string	Front_equipment_slot { get; set; }
    public string	Back_equipment_slot { get; set; }
    /// <summary>
    /// Save walks this list, so it must be assigned before Save is called; Load replaces it with a
    /// newly loaded list.
    /// </summary>
    public List<Opponent>	 opponents_list;
    //allow or disallow random opponent equipment
    public bool	 randomize_ai_equipment;

    static private Dictionary<string, int>	lb;
    static private Dictionary<string, int>	lc;


    public string name = "Imie i nazwisko początkowe";
    public string nationality = "Poland";
    public string color = "paint_blue";
    
    public int difficulty;
    /// <summary>
    /// Load does not store current_race_track_finished; it derives that value as current_race_track
    /// minus one.
    /// </summary>
    public int current_race_track;
    //this value must be initialized to -1
    //to not avoid first race track
    public int	current_race_track_finished = -1;
    public int	current_race_lap_count;
    //the player position in last race
    public int	current_race_pos;
    public int	stats_lap_records_beaten;
    /// <summary>
    /// These stats are persisted by Save. current_race_lap_count, current_race_pos and
    /// current_track_lap_record are not saved.
    /// </summary>
    public int	stats_cash_earned;
    public int	stats_rockets_fired;
    public int	stats_mines_droped;
    public int	stats_nitro_used;
    public float	current_track_lap_record;
    /// <summary>
    /// Starts at GameSettings.Human_starting_cash in the constructor and is overwritten by Load.
    /// </summary>
    public int	cash;

    /// <summary>
    /// This is static, so a listener subscribes once and is told about every newly constructed
    /// instance. It is not raised by Load, which fills an existing instance.
    /// </summary>
    public static ChampionshipDataChangedDelegate ChampionshipDataChangedHandler;

    // Use this for initialization
    //constructor
    public ChampionshipData () {
        Engine_upgrades			= 0;
        Tires_upgrades			= 0;
        Nitro_upgrades			= 0;
        Active_armor_upgrades	= 0;

        Rockets				= 0;
        Guidance_rockets	= 0;
        Mines				= 0;
        Enhanced_mines		= 0;
        Timer_mines			= 0;
        Nitros				= 0;
        Pneumatic_jumps		= 0;

        Has_guidance_rocket_luncher	= false;
        Has_jump_pneumatics			= false;
        Has_mine_ejector			= false;
        Has_enhanced_mine_ejector	= false;
        Has_timer_mine_ejector		= false;
        Has_rocket_luncher			= false;

        Installed_guidance_rocket_luncher	= false;
        Installed_jump_pneumatics			= false;
        Installed_mine_ejector				= false;
        Installed_timer_mine_ejector		= false;
        Installed_enhanced_mine_ejector		= false;
        Installed_NOS_instalation			= false;
        Installed_rocket_luncher			= false;

        Front_equipment_slot	= string.Empty;
        Back_equipment_slot		= string.Empty;

        cash = GameSettings.Human_starting_cash;

        // The global reference is assigned before the handler runs, so any handler that reads
        // MainMenuControllerScript.championship_data already sees this instance.
        MainMenuControllerScript.championship_data = this;
        if ( ChampionshipDataChangedHandler != null )
            ChampionshipDataChangedHandler(this);

        if ( HandleInstalledItemChanged != null )
            HandleInstalledItemChanged();
    }

    //destructor?
    ~ChampionshipData() {
        HandleAmmoBought = null;
        HandleInstalledItemChanged = null;
    }
    /// <summary>
    /// Drops every subscriber of both instance notifications. The static
    /// ChampionshipDataChangedHandler is left unchanged.
    /// </summary>
    public void ClearEvents() {
        HandleAmmoBought = null;
        HandleInstalledItemChanged = null;
    }

    // jak będą wybrane jakieś itemy, to trzeba odpowiednio zastąpić Front_equipment i Back_equipment_slot
    // albo je zostawić, jeśli trzeba zastąpić inne
    public void InstallEquipmentInSlot(string equipment_name) {
        // Only the two launcher names go to the front slot. Every other string goes to the back
        // slot, including unknown ones, and the other slot keeps its value: installing
        // "Has_mine_ejector" leaves a front "Has_rocket_luncher" in place.
        if ( equipment_name == "Has_rocket_luncher" || equipment_name == "Has_guidance_rocket_luncher" )
            Front_equipment_slot = equipment_name;
        else
            Back_equipment_slot = equipment_name;

        // The six slot-driven flags are cleared and then rebuilt from both slots. As a result at
        // most one front flag and one back flag end up true. Example: front "Has_rocket_luncher",
        // then InstallEquipmentInSlot("Has_timer_mine_ejector") leaves Installed_rocket_luncher
        // and Installed_timer_mine_ejector true.
        Installed_guidance_rocket_luncher	= false;
        Installed_jump_pneumatics			= false;
        Installed_mine_ejector				= false;
        Installed_enhanced_mine_ejector		= false;
        Installed_timer_mine_ejector		= false;
        Installed_rocket_luncher			= false;

        switch ( Front_equipment_slot ) {
            case "Has_rocket_luncher":
                Installed_rocket_luncher = true;
                break;
            case "Has_guidance_rocket_luncher":
                Installed_guidance_rocket_luncher = true;
                break;
        }

        // A back slot name not listed here, such as an unknown string, stays stored in the slot
        // but leaves every back installed flag false.
        switch ( Back_equipment_slot ) {
            case "Has_jump_pneumatics":
                Installed_jump_pneumatics = true;
                break;
            case "Has_mine_ejector":
                Installed_mine_ejector = true;
                break;
            case "Has_enhanced_mine_ejector":
                Installed_enhanced_mine_ejector = true;
                break;
            case "Has_timer_mine_ejector":
                Installed_timer_mine_ejector = true;
                break;
        }

        // Listeners are notified once, after both switches have run, so they never see a slot and
        // its flags out of step.
        if ( HandleInstalledItemChanged != null )
            HandleInstalledItemChanged();
    }

    /// <summary>
    /// Only notifies listeners; the ammo counts themselves must be changed by the caller before
    /// this call.
    /// </summary>
    public void AmmoBought() {
        if ( HandleAmmoBought != null )
            HandleAmmoBought();
    }

    /// <summary>
    /// The "ChampionshipData" marker key is written first because Load checks for it to decide
    /// whether a save exists at all. Every other field goes under "ChampionshipData_" plus its
    /// name. The shown code has no failure path that returns false; it always returns true.
    /// </summary>
    public bool Save() {
        ES2.Save(true, "ChampionshipData");
        
        ES2.Save(name, "ChampionshipData_name");
        ES2.Save(nationality, "ChampionshipData_nationality");
        ES2.Save(color, "ChampionshipData_color");
        
        ES2.Save(points, "ChampionshipData_points");
        ES2.Save(wins, "ChampionshipData_wins");
        ES2.Save(cash, "ChampionshipData_cash");
        ES2.Save(difficulty, "ChampionshipData_difficulty");
        ES2.Save(current_race_track, "ChampionshipData_current_race_track");
        
        ES2.Save(stats_lap_records_beaten, "ChampionshipData_stats_lap_records_beaten");
        ES2.Save(stats_cash_earned, "ChampionshipData_stats_cash_earned");
        ES2.Save(stats_rockets_fired, "ChampionshipData_stats_rockets_fired");
        ES2.Save(stats_mines_droped, "ChampionshipData_stats_mines_droped");
        ES2.Save(stats_nitro_used, "ChampionshipData_stats_nitro_used");
        ES2.Save(opponents_count, "ChampionshipData_opponents_count");

        ES2.Save(Rockets, "ChampionshipData_Rockets");
        ES2.Save(Guidance_rockets, "ChampionshipData_Guidance_rockets");
        ES2.Save(Mines, "ChampionshipData_Mines");
        ES2.Save(Enhanced_mines, "ChampionshipData_Enhanced_mines");
        ES2.Save(Timer_mines, "ChampionshipData_Timer_mines");
        ES2.Save(Nitros, "ChampionshipData_Nitros");
        ES2.Save(Pneumatic_jumps, "ChampionshipData_Pneumatic_jumps");
        
        ES2.Save(Has_rocket_luncher, "ChampionshipData_Has_rocket_luncher");
        ES2.Save(Has_guidance_rocket_luncher, "ChampionshipData_Has_guidance_rocket_luncher");
        ES2.Save(Has_mine_ejector, "ChampionshipData_Has_mine_ejector");
        ES2.Save(Has_enhanced_mine_ejector, "ChampionshipData_Has_enhanced_mine_ejector");
        ES2.Save(Has_timer_mine_ejector, "ChampionshipData_Has_timer_mine_ejector");
        ES2.Save(Has_jump_pneumatics, "ChampionshipData_Has_jump_pneumatics");
        
        ES2.Save(Installed_rocket_luncher, "ChampionshipData_Installed_rocket_luncher");
        ES2.Save(Installed_guidance_rocket_luncher, "ChampionshipData_Installed_guidance_rocket_luncher");
        ES2.Save(Installed_mine_ejector, "ChampionshipData_Installed_mine_ejector");
        ES2.Save(Installed_enhanced_mine_ejector, "ChampionshipData_Installed_enhanced_mine_ejector");
        ES2.Save(Installed_timer_mine_ejector, "ChampionshipData_Installed_timer_mine_ejector");
        ES2.Save(Installed_jump_pneumatics, "ChampionshipData_Installed_jump_pneumatics");
        ES2.Save(Installed_NOS_instalation, "ChampionshipData_Installed_NOS_instalation");

        ES2.Save(Engine_upgrades, "ChampionshipData_Engine_upgrades");
        ES2.Save(Tires_upgrades, "ChampionshipData_Tires_upgrades");
        ES2.Save(Nitro_upgrades, "ChampionshipData_Nitro_upgrades");
        ES2.Save(Active_armor_upgrades, "ChampionshipData_Active_armor_upgrades");
        
        ES2.Save(Front_equipment_slot, "ChampionshipData_Front_equipment_slot");
        ES2.Save(Back_equipment_slot, "ChampionshipData_Back_equipment_slot");
        
        // Each opponent saves under its list index as a string, e.g. "0" to "6" for seven
        // opponents. Load rebuilds them from opponents_count rather than from this list.
        for ( int i = 0; i < opponents_list.Count; i++ ) {
            opponents_list[i].Save(i.ToString());
        }
        
        return true;
    }

    //Use this to load, there is no way of load passive static method, why?
    public static bool Load ( ChampionshipData d ) {
        if ( ES2.Exists("ChampionshipData") == false )
            return false;

        d.name = ES2.Load<string>("ChampionshipData_name");
        d.nationality = ES2.Load<string>("ChampionshipData_nationality");
        d.color = ES2.Load<string>("ChampionshipData_color");

        d.points = ES2.Load<int>("ChampionshipData_points");
        d.wins = ES2.Load<int>("ChampionshipData_wins");
        d.cash = ES2.Load<int>("ChampionshipData_cash");
        d.difficulty = ES2.Load<int>("ChampionshipData_difficulty");
        d.current_race_track = ES2.Load<int>("ChampionshipData_current_race_track");
        // Example: a saved current_race_track of 3 gives current_race_track_finished 2; a saved
        // track 0 gives -1.
        d.current_race_track_finished = d.current_race_track - 1;

        d.stats_lap_records_beaten = ES2.Load<int>("ChampionshipData_stats_lap_records_beaten");
        d.stats_cash_earned = ES2.Load<int>("ChampionshipData_stats_cash_earned");
        d.stats_rockets_fired = ES2.Load<int>("ChampionshipData_stats_rockets_fired");
        d.stats_mines_droped = ES2.Load<int>("ChampionshipData_stats_mines_droped");
        d.stats_nitro_used = ES2.Load<int>("ChampionshipData_stats_nitro_used");
        d.opponents_count = ES2.Load<int>("ChampionshipData_opponents_count");

        d.Rockets = ES2.Load<int>("ChampionshipData_Rockets");
        d.Guidance_rockets = ES2.Load<int>("ChampionshipData_Guidance_rockets");
        d.Mines = ES2.Load<int>("ChampionshipData_Mines");
        d.Enhanced_mines = ES2.Load<int>("ChampionshipData_Enhanced_mines");
        d.Timer_mines = ES2.Load<int>("ChampionshipData_Timer_mines");
        d.Nitros = ES2.Load<int>("ChampionshipData_Nitros");
        d.Pneumatic_jumps = ES2.Load<int>("ChampionshipData_Pneumatic_jumps");

        d.Has_rocket_luncher = ES2.Load<bool>("ChampionshipData_Has_rocket_luncher");
        d.Has_guidance_rocket_luncher = ES2.Load<bool>("ChampionshipData_Has_guidance_rocket_luncher");
        d.Has_mine_ejector = ES2.Load<bool>("ChampionshipData_Has_mine_ejector");
        d.Has_enhanced_mine_ejector = ES2.Load<bool>("ChampionshipData_Has_enhanced_mine_ejector");
        d.Has_timer_mine_ejector = ES2.Load<bool>("ChampionshipData_Has_timer_mine_ejector");
        d.Has_jump_pneumatics = ES2.Load<bool>("ChampionshipData_Has_jump_pneumatics");

        d.Installed_rocket_luncher = ES2.Load<bool>("ChampionshipData_Installed_rocket_luncher");
        d.Installed_guidance_rocket_luncher = ES2.Load<bool>("ChampionshipData_Installed_guidance_rocket_luncher");
        d.Installed_mine_ejector = ES2.Load<bool>("ChampionshipData_Installed_mine_ejector");
        d.Installed_enhanced_mine_ejector = ES2.Load<bool>("ChampionshipData_Installed_enhanced_mine_ejector");
        d.Installed_timer_mine_ejector = ES2.Load<bool>("ChampionshipData_Installed_timer_mine_ejector");
        d.Installed_jump_pneumatics = ES2.Load<bool>("ChampionshipData_Installed_jump_pneumatics");
        // A save written before this key existed keeps the default.
        if ( ES2.Exists("ChampionshipData_Installed_NOS_instalation") )
            d.Installed_NOS_instalation = ES2.Load<bool>("ChampionshipData_Installed_NOS_instalation");

        d.Engine_upgrades = ES2.Load<int>("ChampionshipData_Engine_upgrades");
        d.Tires_upgrades = ES2.Load<int>("ChampionshipData_Tires_upgrades");
        d.Nitro_upgrades = ES2.Load<int>("ChampionshipData_Nitro_upgrades");
        d.Active_armor_upgrades = ES2.Load<int>("ChampionshipData_Active_armor_upgrades");

        d.Front_equipment_slot = ES2.Load<string>("ChampionshipData_Front_equipment_slot");
        d.Back_equipment_slot = ES2.Load<string>("ChampionshipData_Back_equipment_slot");
        
        // Reads as many opponents as the opponents_count value loaded above.
        d.opponents_list = Opponent.LoadOpponents(d.opponents_count);

        // Raising this after every field is loaded lets listeners such as the car visuals redraw
        // from the restored state. HandleAmmoBought is not raised.
        if ( d.HandleInstalledItemChanged != null )
            d.HandleInstalledItemChanged();

        return true;
    }
}
