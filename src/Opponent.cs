/*
 * Models a computer-controlled rival: its identity, cash, points, wins, owned and fitted gear,
 * ammo and upgrade levels, plus the logic that spends its cash and persists it. GenerateOponents
 * picks distinct rows from parallel static tables and keeps the row as choosen_index, which
 * selects one of three buying styles through shopping_installtaion_variant. DoShopping runs rounds
 * in which it clears the shared static Weight_factor.factors list, calls the style's
 * ShoppingVariant method to configure weights, lets CalculateShopping filter candidates by price,
 * ownership and stock and buy one by weighted random draw, then lets ProccessInstalation refit the
 * two equipment slots. Prices come from the static BuyItemButtonScript.buy_buttons list, and item
 * properties are read and written by reflection from property names held as strings. Save and
 * LoadOpponents store every property under keys built from a prefix and the property name.
 */
using UnityEngine;
using System.Collections.Generic;

public class Opponent
{
    /// <summary>
    /// Row of the static tables this rival was generated from. It indexes
    /// shopping_installtaion_variant to pick the buying and fitting style, so it must stay within 0
    /// to 8. It is saved and restored along with the other data.
    /// </summary>
    private int choosen_index;

    /// <summary>
    /// Starts both slot strings empty rather than null. ProccessInstalation overwrites a slot only
    /// when it finds owned equipment for it, so a rival with nothing fitted keeps these empty
    /// strings.
    /// </summary>
    public Opponent()
    {
        this.Front_equipment_slot = string.Empty;
        this.Back_equipment_slot = string.Empty;
    }

    public string Name { get; set; }
    public string Nationality { get; set; }
    public string Car_color { get; set; }
    /// <summary>
    /// Not generated or read by the shopping code here; Save and LoadOpponents carry it.
    /// </summary>
    public float Agressiveness { get; set; }
    public int Cash { get; set; }
    public int Points { get; set; }
    public int Wins { get; set; }
    /// <summary>
    /// Ammo counts. CalculateShopping reads and writes them by reflection through the property name
    /// stored in a Weight_factor. Renaming one means also renaming the matching strings in the
    /// ShoppingVariant methods, the keys in Save and LoadOpponents, and the item_name of the shop
    /// button that prices it.
    /// </summary>
    public int Rockets { get; set; }
    public int Guidance_rockets { get; set; }
    public int Mines { get; set; }
    public int Enhanced_mines { get; set; }
    public int Timer_mines { get; set; }
    public int Nitros { get; set; }
    public int Pneumatic_jumps { get; set; }
    /// <summary>
    /// Has_ flags record ownership. Their exact names double as the strings written into the
    /// equipment slots and as blocked_by_equipment entries, which are resolved by reflection and
    /// cast to bool.
    /// </summary>
    public bool Has_rocket_luncher { get; set; }
    public bool Has_guidance_rocket_luncher { get; set; }
    public bool Has_mine_ejector { get; set; }
    public bool Has_enhanced_mine_ejector { get; set; }
    public bool Has_timer_mine_ejector { get; set; }
    public bool Has_jump_pneumatics { get; set; }
    /// <summary>
    /// Installed_ flags say what is fitted right now. ProccessInstalation resets and recomputes all
    /// six after every shopping round, and CalculateShopping uses them to cut the weight of ammo
    /// for gear that is owned but not fitted.
    /// </summary>
    public bool Installed_rocket_luncher { get; set; }
    public bool Installed_guidance_rocket_luncher { get; set; }
    public bool Installed_mine_ejector { get; set; }
    public bool Installed_enhanced_mine_ejector { get; set; }
    public bool Installed_timer_mine_ejector { get; set; }
    public bool Installed_jump_pneumatics { get; set; }
    /// <summary>
    /// Upgrade levels start at 0 and rise one step per purchase. The level indexes both the
    /// button's upgrades_cost and the factor's f_mk weights. Nitro_upgrades also decides whether
    /// nitros can be bought at all.
    /// </summary>
    public int Engine_upgrades { get; set; }
    public int Tires_upgrades { get; set; }
    public int Nitro_upgrades { get; set; }
    public int Active_armor_upgrades { get; set; }
    /// <summary>
    /// Each slot holds the name of the Has_ property of the fitted item, or an empty string. The
    /// front slot only ever receives a rocket launcher; the back slot receives a mine ejector or
    /// jump pneumatics.
    /// </summary>
    public string Front_equipment_slot { get; set; }
    public string Back_equipment_slot { get; set; }
    /// <summary>
    /// nationalities, names and car_colors are parallel tables: one index gives a rival's full
    /// identity. All three, and shopping_installtaion_variant, must keep the same length and order.
    /// </summary>
    private static string[] nationalities =
        {
        "United-States",
        "Russia",
        "Germany",
        "Japan",
        "China",
        "Brazil",
        "France",
        "Spain",
        "Italy"
    };
    private static string[] names =
    {
        "Richard Johnson",
        "Sergey Vasiliev",
        "Christian Friedmann",
        "Makihiko Takeda",
        "Tao Tien",
        "Luis Santos Rocha",
        "Francis Jacques",
        "Grato Garica Montoya",
        "Concordio Rossi",
    };

    /// <summary>
    /// Some paint values appear at more than one index, so two rivals can share a car color even
    /// though their names are unique.
    /// </summary>
    private static string[] car_colors =
        {
        "paint_blue",
        "paint_red",
        "paint_black",
        "paint_white",
        "paint_red",
        "paint_green",
        "paint_blue",
        "paint_orange",
        "paint_green"
    };

    /// <summary>
    /// Buying style per table row. Values 0, 1 and 2 select ShoppingVariant1, ShoppingVariant2 and
    /// ShoppingVariant3 in DoShopping and the matching branch in ProccessInstalation. Any other
    /// value would run no variant and fit nothing.
    /// </summary>
    private static int[] shopping_installtaion_variant =
        {
            0,
            1,
            0,
            1,
            1,
            2,
            0,
            2,
            1,
        };



    /// <summary>
    /// Picks count distinct table rows at random and builds a fresh rival for each with the
    /// configured starting cash. It removes random entries from the full index list rather than
    /// drawing random indices, so no row is used twice. The surviving indices keep ascending order,
    /// so the returned list follows table order.
    /// </summary>
    public static List<Opponent> GenerateOponents(int count)
    {
        if (count > 7)
        {
            // At most seven rivals are produced, which leaves at least two of the nine rows
            // unused.
            count = 7;
        }

        // Make list from 0 to 8
        List<int> numer_form_0_to_length = new List<int>();

        // Indices 0 to names.Length - 1, which is 0 to 8 for the nine names.
        for (int i = 0; i < names.Length; i++)
        {
            numer_form_0_to_length.Add(i);
        }
        // Make manipulation of list to randomly remove values from
        // It is crucial to make random distribution

        int j = names.Length - count;
        // Removes names.Length - count random entries so that exactly count remain. For example,
        // count 3 removes 6 of the 9 indices and might leave {1, 4, 7}. With count 0 every index
        // is removed and an empty list is returned.
        for (int i = 0; i < j; i++)
        {
            // Range with int arguments excludes its upper bound, so index is always a valid
            // position in the shrinking list.
            int index = UnityEngine.Random.Range( 0, numer_form_0_to_length.Count);
            numer_form_0_to_length.RemoveAt(index);
        }

        // Fill opponents list
        List<Opponent> opponents = new List<Opponent>();
        for (int i = 0; i < count; i++)
        {
            Opponent opp = new Opponent();
            // Stored so the rival's buying style can be looked up and saved later. The same index
            // reads the name, nationality and color below.
            opp.choosen_index = numer_form_0_to_length[i];
            opp.Name = names[numer_form_0_to_length[i]];
            opp.Nationality = nationalities[numer_form_0_to_length[i]];
            opp.Car_color = car_colors[numer_form_0_to_length[i]];
            // Only cash is seeded. Every other counter and flag keeps its default of zero or
            // false.
            opp.Cash = GameSettings.AI_starting_cash;
            opponents.Add(opp);
        }

        return opponents;
    }

    /// <summary>
    /// True during the first round of DoShopping. While it is set, CalculateShopping drops every
    /// ammo candidate, so the first purchase, if any, is equipment or an upgrade. Ammo weights are
    /// therefore only computed after ProccessInstalation has fitted what was bought.
    /// </summary>
    private bool first_shopping_calculation = true;

    /// <summary>
    /// Spends cash one item per round. Each round starts by clearing the shared
    /// Weight_factor.factors list, because CalculateShopping removes entries from it and overwrites
    /// their cost and interval fields.
    /// </summary>
    public void DoShopping()
    {
        first_shopping_calculation = true;
        
        // Caps a call at 100 rounds, so at most 100 purchases happen even if cash would allow
        // more.
        for (int i = 0; i < 100; i++)
        {
            Weight_factor.factors.Clear();
            // Exactly one of these three branches runs, chosen by the rival's style.
            if (shopping_installtaion_variant[choosen_index] == 0)
            {
                ShoppingVariant1();
            }
            if (shopping_installtaion_variant[choosen_index] == 1)
            {
                ShoppingVariant2();
            }
            if (shopping_installtaion_variant[choosen_index] == 2)
            {
                ShoppingVariant3();
            }
            // false means no candidate survived filtering. On the first round this does not stop
            // shopping: ammo was excluded then, so the loop falls through, clears the flag and
            // tries again with ammo allowed. In later rounds, a false result ends the loop after
            // one last fitting pass.
            if (CalculateShopping() == false)
            {
                // Stop shopping if nothing more can be bought or fill the shopping slots
                if (first_shopping_calculation == false)
                {
                    ProccessInstalation();
                    break;
                }
            }
            // Fitting after every purchase keeps the Installed_ flags current, because the next
            // round's ammo weights depend on them.
            first_shopping_calculation = false;
            ProccessInstalation();
        } 
    }

    /// <summary>
    /// Builds one multi-line summary of cash, upgrade levels, owned gear, non-zero ammo counts and
    /// slot contents, and writes it as a single log entry. Installed flags and pneumatic jumps are
    /// not listed.
    /// </summary>
    private void DebugLogPossession()
    {
        string debugPossession = "Name:"+Name+"\n";
        debugPossession += "Cash: " + Cash + "\n";
        debugPossession += "Engine upgrades: " + Engine_upgrades.ToString() + "\n";
        debugPossession += "Tires upgrades: " + Tires_upgrades.ToString() + "\n";
        debugPossession += "Nitro upgrades: " + Nitro_upgrades.ToString() + "\n";
        debugPossession += "Armor upgrades: " + Active_armor_upgrades.ToString() + "\n";
        if (Has_rocket_luncher)
        {
            debugPossession += "Has Rocket luncher\n";
        }
        if (Has_guidance_rocket_luncher)
        {
            debugPossession += "Has Guidance Rocket luncher\n";
        }
        if (Has_mine_ejector)
        {
            debugPossession += "Has Mine Ejector\n";
        }
        if (Has_enhanced_mine_ejector)
        {
            debugPossession += "Has Enhanced Mine Ejector\n";
        }
        if (Has_jump_pneumatics)
        {
            debugPossession += "Has jump pneumatics\n";
        }
        if (Has_timer_mine_ejector)
        {
            debugPossession += "Has Timer Mine Ejector\n";
        }
        // Ammo lines appear only for counts above zero.
        if (Rockets > 0)
        {
            debugPossession += "Rockets: " + Rockets.ToString() + "\n";
        }
        if (Guidance_rockets > 0)
        {
            debugPossession += "Guidance Rockets: " + Guidance_rockets.ToString() + "\n";
        }
        if (Mines > 0)
        {
            debugPossession += "Mines: " + Mines.ToString() + "\n";
        }
        if (Enhanced_mines > 0)
        {
            debugPossession += "Enhanced Mines: " + Enhanced_mines.ToString() + "\n";
        }
        if (Timer_mines > 0)
        {
            debugPossession += "Timer Mines: " + Timer_mines.ToString() + "\n";
        }
        if (Nitros > 0)
        {
            debugPossession += "Nitros: " + Nitros.ToString() + "\n";
        }
        // Slots print the stored Has_ property name, or nothing when empty.
        debugPossession += "Front installation: " + Front_equipment_slot + "\n";
        debugPossession += "Back installation: " + Back_equipment_slot + "\n";

        Debug.Log(debugPossession);
    }
    
    /// <summary>
    /// Recomputes which owned items are fitted. In every style, the front slot prefers a guidance
    /// rocket launcher over a plain one; the order for the back slot depends on the style.
    /// </summary>
    private void ProccessInstalation()
    {
        // Clear everything
        Installed_rocket_luncher = false;
        // Starting from all false leaves at most one Installed_ flag true per slot after the pass,
        // even when a better item was bought since the last pass.
        Installed_guidance_rocket_luncher = false;
        Installed_mine_ejector = false;
        Installed_enhanced_mine_ejector = false;
        Installed_timer_mine_ejector = false;
        Installed_jump_pneumatics = false;

        // Installation for variation 1

        if (shopping_installtaion_variant[choosen_index] == 0)
        {
            // Firet slot
            if (Has_guidance_rocket_luncher)
            {
                // The guidance launcher wins when both launchers are owned. The plain launcher
                // stays owned but unfitted, and its rockets then get the reduced weight in
                // CalculateShopping.
                Installed_guidance_rocket_luncher = true;
                Front_equipment_slot = "Has_guidance_rocket_luncher";
            }
            else if (Has_rocket_luncher)
            {
                Installed_rocket_luncher = true;
                Front_equipment_slot = "Has_rocket_luncher";
            }
            // Second slot
            if (Has_enhanced_mine_ejector)
            {
                // Style 0 back-slot order is enhanced, then timer, then plain mine ejector, then
                // jump pneumatics. Only the first owned item is fitted; the others keep just their
                // Has_ flag.
                Installed_enhanced_mine_ejector = true;
                Back_equipment_slot = "Has_enhanced_mine_ejector";
            }
            else if (Has_timer_mine_ejector)
            {
                Installed_timer_mine_ejector = true;
                Back_equipment_slot = "Has_timer_mine_ejector";
            }
            else if (Has_mine_ejector)
            {
                Installed_mine_ejector = true;
                Back_equipment_slot = "Has_mine_ejector";
            } else if (Has_jump_pneumatics)
            {
                // When nothing in the chain is owned, Back_equipment_slot keeps its previous value
                // rather than being cleared.
                Installed_jump_pneumatics = true;
                Back_equipment_slot = "Has_jump_pneumatics";
            }
        }

        // Style 1 matches style 0, except that a timer mine ejector outranks an enhanced one in
        // the back slot.
        if (shopping_installtaion_variant[choosen_index] == 1)
        {
            // Firet slot
            if (Has_guidance_rocket_luncher)
            {
                Installed_guidance_rocket_luncher = true;
                Front_equipment_slot = "Has_guidance_rocket_luncher";
            }
            else if (Has_rocket_luncher)
            {
                Installed_rocket_luncher = true;
                Front_equipment_slot = "Has_rocket_luncher";
            }
            // Second slot
            if (Has_timer_mine_ejector)
            {
                // For example, owning both timer and enhanced ejectors fits the timer one here,
                // while style 0 would fit the enhanced one.
                Installed_timer_mine_ejector = true;
                Back_equipment_slot = "Has_timer_mine_ejector";
            }
            else if (Has_enhanced_mine_ejector)
            {
                Installed_enhanced_mine_ejector = true;
                Back_equipment_slot = "Has_enhanced_mine_ejector";
            }
            else if (Has_mine_ejector)
            {
                Installed_mine_ejector = true;
                Back_equipment_slot = "Has_mine_ejector";
            } else if (Has_jump_pneumatics)
            {
                Installed_jump_pneumatics = true;
                Back_equipment_slot = "Has_jump_pneumatics";
            }
        }

        // Style 2 fits only jump pneumatics in the back slot. Any owned mine ejector stays
        // unfitted, so its mines fall to the reduced ammo weight.
        if (shopping_installtaion_variant[choosen_index] == 2)
        {
            // Firet slot
            if (Has_guidance_rocket_luncher)
            {
                Installed_guidance_rocket_luncher = true;
                Front_equipment_slot = "Has_guidance_rocket_luncher";
            }
            else if (Has_rocket_luncher)
            {
                Installed_rocket_luncher = true;
                Front_equipment_slot = "Has_rocket_luncher";
            }
            // Second slot
            if (Has_jump_pneumatics)
            {
                Installed_jump_pneumatics = true;
                Back_equipment_slot = "Has_jump_pneumatics";
            }
        }
    }

    /// <summary>
    /// Configures the weights for style 0: engine upgrades weigh most and armor least. A plain
    /// launcher is excluded once a guidance launcher is owned, a plain mine ejector once a timer or
    /// enhanced one is, and a timer ejector once an enhanced one is, mirroring the style 0
    /// back-slot order. No jump pneumatics or pneumatic jumps entry is set up here.
    /// </summary>
    private void ShoppingVariant1()
    {
        Weight_factor engine_upgrades_factor = new Weight_factor();
        engine_upgrades_factor.is_upgrade = true;
        engine_upgrades_factor.target_method = "Engine_upgrades";
        // f_mk holds the weight for each current upgrade level, falling as the level rises: here
        // from 70 at level 0 down to 50 at level 3.
        engine_upgrades_factor.f_mk[0] = 70;
        engine_upgrades_factor.f_mk[1] = 65;
        engine_upgrades_factor.f_mk[2] = 60;
        engine_upgrades_factor.f_mk[3] = 50;

        Weight_factor tires_upgrades_factor = new Weight_factor();
        tires_upgrades_factor.is_upgrade = true;
        tires_upgrades_factor.target_method = "Tires_upgrades";
        tires_upgrades_factor.f_mk[0] = 50;
        tires_upgrades_factor.f_mk[1] = 45;
        tires_upgrades_factor.f_mk[2] = 40;
        tires_upgrades_factor.f_mk[3] = 30;

        Weight_factor nitro_upgrades_factor = new Weight_factor();
        nitro_upgrades_factor.is_upgrade = true;
        nitro_upgrades_factor.target_method = "Nitro_upgrades";
        nitro_upgrades_factor.f_mk[0] = 50;
        nitro_upgrades_factor.f_mk[1] = 45;
        nitro_upgrades_factor.f_mk[2] = 40;
        nitro_upgrades_factor.f_mk[3] = 30;

        Weight_factor active_armor_upgrades_factor = new Weight_factor();
        active_armor_upgrades_factor.is_upgrade = true;
        active_armor_upgrades_factor.target_method = "Active_armor_upgrades";
        active_armor_upgrades_factor.f_mk[0] = 40;
        active_armor_upgrades_factor.f_mk[1] = 35;
        active_armor_upgrades_factor.f_mk[2] = 30;
        active_armor_upgrades_factor.f_mk[3] = 25; 
        
        // Equipment uses the flat weight f. blocked_by_equipment lists Has_ properties whose
        // ownership removes this candidate in CalculateShopping.
        Weight_factor has_rocket_luncher_factor = new Weight_factor();
        has_rocket_luncher_factor.target_method = "Has_rocket_luncher";
        has_rocket_luncher_factor.blocked_by_equipment[0] = "Has_guidance_rocket_luncher";
        has_rocket_luncher_factor.is_equipment = true;
        has_rocket_luncher_factor.f = 80;

        Weight_factor has_mine_ejector_factor = new Weight_factor();
        has_mine_ejector_factor.target_method = "Has_mine_ejector";
        has_mine_ejector_factor.blocked_by_equipment[0] = "Has_timer_mine_ejector";
        has_mine_ejector_factor.blocked_by_equipment[1] = "Has_enhanced_mine_ejector";
        has_mine_ejector_factor.is_equipment = true;
        has_mine_ejector_factor.f = 50;

        Weight_factor has_guidance_rocket_luncher_factor = new Weight_factor();
        has_guidance_rocket_luncher_factor.target_method = "Has_guidance_rocket_luncher";
        has_guidance_rocket_luncher_factor.is_equipment = true;
        has_guidance_rocket_luncher_factor.f = 70;

        Weight_factor has_enhanced_mine_ejector_factor = new Weight_factor();
        has_enhanced_mine_ejector_factor.target_method = "Has_enhanced_mine_ejector";
        has_enhanced_mine_ejector_factor.is_equipment = true;
        // The enhanced ejector is unblocked, so owning a timer ejector does not stop it being
        // bought, and style 0 fitting then prefers it.
        has_enhanced_mine_ejector_factor.f = 60;

        Weight_factor has_timer_mine_ejector_factor = new Weight_factor();
        has_timer_mine_ejector_factor.target_method = "Has_timer_mine_ejector";
        has_timer_mine_ejector_factor.blocked_by_equipment[0] = "Has_enhanced_mine_ejector";
        has_timer_mine_ejector_factor.is_equipment = true;
        has_timer_mine_ejector_factor.f = 70;

        // Ammo weighting: 1000 while stock is 0, 20 once some is held, and 20 * 0.01 = 0.2 while
        // the launcher is owned but not fitted. The candidate drops out once stock reaches 20 or
        // when the launcher is not owned.
        Weight_factor rockets_ammo_factor = new Weight_factor();
        rockets_ammo_factor.target_method = "Rockets";
        rockets_ammo_factor.equipment_for_ammo_installed_method = "Installed_rocket_luncher";
        rockets_ammo_factor.equipment_for_ammo_method = "Has_rocket_luncher";
        rockets_ammo_factor.is_ammo = true;
        rockets_ammo_factor.f = 20;
        rockets_ammo_factor.max_ammo_count = 20;
        rockets_ammo_factor.f_no_ammo = 1000;
        // Caps the units bought in one purchase; cash can limit the count further.
        rockets_ammo_factor.one_time_buy_count = 10;
        rockets_ammo_factor.f_not_installed_ratio = 0.01f;

        Weight_factor guidance_rockets_ammo_factor = new Weight_factor();
        guidance_rockets_ammo_factor.target_method = "Guidance_rockets";
        guidance_rockets_ammo_factor.equipment_for_ammo_installed_method = "Installed_guidance_rocket_luncher";
        guidance_rockets_ammo_factor.equipment_for_ammo_method = "Has_guidance_rocket_luncher";
        guidance_rockets_ammo_factor.is_ammo = true;
        guidance_rockets_ammo_factor.f = 20;
        guidance_rockets_ammo_factor.max_ammo_count = 20;
        guidance_rockets_ammo_factor.f_no_ammo = 1000;
        guidance_rockets_ammo_factor.one_time_buy_count = 10;
        guidance_rockets_ammo_factor.f_not_installed_ratio = 0.01f;

        Weight_factor mines_ammo_factor = new Weight_factor();
        mines_ammo_factor.target_method = "Mines";
        mines_ammo_factor.equipment_for_ammo_installed_method = "Installed_mine_ejector";
        mines_ammo_factor.equipment_for_ammo_method = "Has_mine_ejector";
        mines_ammo_factor.is_ammo = true;
        mines_ammo_factor.f = 20;
        mines_ammo_factor.max_ammo_count = 20;
        mines_ammo_factor.f_no_ammo = 1000;
        mines_ammo_factor.one_time_buy_count = 10;
        mines_ammo_factor.f_not_installed_ratio = 0.01f;

        Weight_factor enhanced_mines_ammo_factor = new Weight_factor();
        enhanced_mines_ammo_factor.target_method = "Enhanced_mines";
        enhanced_mines_ammo_factor.equipment_for_ammo_installed_method = "Installed_enhanced_mine_ejector";
        enhanced_mines_ammo_factor.equipment_for_ammo_method = "Has_enhanced_mine_ejector";
        enhanced_mines_ammo_factor.is_ammo = true;
        enhanced_mines_ammo_factor.f = 20;
        enhanced_mines_ammo_factor.max_ammo_count = 20;
        enhanced_mines_ammo_factor.f_no_ammo = 1000;
        enhanced_mines_ammo_factor.one_time_buy_count = 10;
        enhanced_mines_ammo_factor.f_not_installed_ratio = 0.01f;

        Weight_factor timer_mines_ammo_factor = new Weight_factor();
        timer_mines_ammo_factor.target_method = "Timer_mines";
        timer_mines_ammo_factor.equipment_for_ammo_installed_method = "Installed_timer_mine_ejector";
        timer_mines_ammo_factor.equipment_for_ammo_method = "Has_timer_mine_ejector";
        timer_mines_ammo_factor.is_ammo = true;
        timer_mines_ammo_factor.f = 20;
        timer_mines_ammo_factor.max_ammo_count = 20;
        timer_mines_ammo_factor.f_no_ammo = 1000;
        timer_mines_ammo_factor.one_time_buy_count = 10;
        timer_mines_ammo_factor.f_not_installed_ratio = 0.01f;

        // Nitros have no installed flag. CalculateShopping special-cases the target name Nitros
        // and instead requires Nitro_upgrades above 0, reading it through
        // equipment_for_ammo_method as an int.
        Weight_factor nitros_ammo_factor = new Weight_factor();
        nitros_ammo_factor.target_method = "Nitros";
        nitros_ammo_factor.equipment_for_ammo_method = "Nitro_upgrades";
        nitros_ammo_factor.is_ammo = true;
        nitros_ammo_factor.f = 20;
        nitros_ammo_factor.max_ammo_count = 20;
        nitros_ammo_factor.f_no_ammo = 1000;
        nitros_ammo_factor.one_time_buy_count = 10;
    }

    /// <summary>
    /// Style 1 weights: nitro and armor upgrades lead, and the plain launcher is the strongest gear
    /// at 90. Here the enhanced ejector is blocked by a timer one, and the timer ejector is
    /// unblocked, which matches the style 1 back-slot order.
    /// </summary>
    private void ShoppingVariant2()
    {
        Weight_factor engine_upgrades_factor = new Weight_factor();
        engine_upgrades_factor.is_upgrade = true;
        engine_upgrades_factor.target_method = "Engine_upgrades";
        engine_upgrades_factor.f_mk[0] = 50;
        engine_upgrades_factor.f_mk[1] = 45;
        engine_upgrades_factor.f_mk[2] = 40;
        engine_upgrades_factor.f_mk[3] = 30;

        Weight_factor tires_upgrades_factor = new Weight_factor();
        tires_upgrades_factor.is_upgrade = true;
        tires_upgrades_factor.target_method = "Tires_upgrades";
        tires_upgrades_factor.f_mk[0] = 50;
        tires_upgrades_factor.f_mk[1] = 45;
        tires_upgrades_factor.f_mk[2] = 40;
        tires_upgrades_factor.f_mk[3] = 30;

        Weight_factor nitro_upgrades_factor = new Weight_factor();
        nitro_upgrades_factor.is_upgrade = true;
        nitro_upgrades_factor.target_method = "Nitro_upgrades";
        nitro_upgrades_factor.f_mk[0] = 70;
        nitro_upgrades_factor.f_mk[1] = 60;
        nitro_upgrades_factor.f_mk[2] = 50;
        nitro_upgrades_factor.f_mk[3] = 40;

        Weight_factor active_armor_upgrades_factor = new Weight_factor();
        active_armor_upgrades_factor.is_upgrade = true;
        active_armor_upgrades_factor.target_method = "Active_armor_upgrades";
        active_armor_upgrades_factor.f_mk[0] = 70;
        active_armor_upgrades_factor.f_mk[1] = 60;
        active_armor_upgrades_factor.f_mk[2] = 50;
        active_armor_upgrades_factor.f_mk[3] = 40;

        Weight_factor has_rocket_luncher_factor = new Weight_factor();
        has_rocket_luncher_factor.target_method = "Has_rocket_luncher";
        has_rocket_luncher_factor.blocked_by_equipment[0] = "Has_guidance_rocket_luncher";
        has_rocket_luncher_factor.is_equipment = true;
        has_rocket_luncher_factor.f = 90;

        Weight_factor has_mine_ejector_factor = new Weight_factor();
        has_mine_ejector_factor.target_method = "Has_mine_ejector";
        has_mine_ejector_factor.blocked_by_equipment[0] = "Has_timer_mine_ejector";
        has_mine_ejector_factor.blocked_by_equipment[1] = "Has_enhanced_mine_ejector";
        has_mine_ejector_factor.is_equipment = true;
        has_mine_ejector_factor.f = 50;

        Weight_factor has_guidance_rocket_luncher_factor = new Weight_factor();
        has_guidance_rocket_luncher_factor.target_method = "Has_guidance_rocket_luncher";
        has_guidance_rocket_luncher_factor.is_equipment = true;
        has_guidance_rocket_luncher_factor.f = 80;

        Weight_factor has_enhanced_mine_ejector_factor = new Weight_factor();
        has_enhanced_mine_ejector_factor.target_method = "Has_enhanced_mine_ejector";
        // This reverses style 0: owning a timer ejector removes the enhanced one from the
        // candidates.
        has_enhanced_mine_ejector_factor.blocked_by_equipment[0] = "Has_timer_mine_ejector";
        has_enhanced_mine_ejector_factor.is_equipment = true;
        has_enhanced_mine_ejector_factor.f = 50;

        Weight_factor has_timer_mine_ejector_factor = new Weight_factor();
        has_timer_mine_ejector_factor.target_method = "Has_timer_mine_ejector";
        has_timer_mine_ejector_factor.is_equipment = true;
        // With no blocker, the timer ejector stays a candidate at weight 80 until it is owned.
        has_timer_mine_ejector_factor.f = 80;

        Weight_factor rockets_ammo_factor = new Weight_factor();
        rockets_ammo_factor.target_method = "Rockets";
        rockets_ammo_factor.equipment_for_ammo_installed_method = "Installed_rocket_luncher";
        rockets_ammo_factor.equipment_for_ammo_method = "Has_rocket_luncher";
        rockets_ammo_factor.is_ammo = true;
        rockets_ammo_factor.f = 20;
        rockets_ammo_factor.max_ammo_count = 20;
        rockets_ammo_factor.f_no_ammo = 1000;
        rockets_ammo_factor.one_time_buy_count = 10;
        rockets_ammo_factor.f_not_installed_ratio = 0.01f;

        Weight_factor guidance_rockets_ammo_factor = new Weight_factor();
        guidance_rockets_ammo_factor.target_method = "Guidance_rockets";
        guidance_rockets_ammo_factor.equipment_for_ammo_installed_method = "Installed_guidance_rocket_luncher";
        guidance_rockets_ammo_factor.equipment_for_ammo_method = "Has_guidance_rocket_luncher";
        guidance_rockets_ammo_factor.is_ammo = true;
        guidance_rockets_ammo_factor.f = 20;
        guidance_rockets_ammo_factor.max_ammo_count = 20;
        guidance_rockets_ammo_factor.f_no_ammo = 1000;
        guidance_rockets_ammo_factor.one_time_buy_count = 10;
        guidance_rockets_ammo_factor.f_not_installed_ratio = 0.01f;

        Weight_factor mines_ammo_factor = new Weight_factor();
        mines_ammo_factor.target_method = "Mines";
        mines_ammo_factor.equipment_for_ammo_installed_method = "Installed_mine_ejector";
        mines_ammo_factor.equipment_for_ammo_method = "Has_mine_ejector";
        mines_ammo_factor.is_ammo = true;
        mines_ammo_factor.f = 20;
        mines_ammo_factor.max_ammo_count = 20;
        mines_ammo_factor.f_no_ammo = 1000;
        mines_ammo_factor.one_time_buy_count = 10;
        mines_ammo_factor.f_not_installed_ratio = 0.01f;

        Weight_factor enhanced_mines_ammo_factor = new Weight_factor();
        enhanced_mines_ammo_factor.target_method = "Enhanced_mines";
        enhanced_mines_ammo_factor.equipment_for_ammo_installed_method = "Installed_enhanced_mine_ejector";
        enhanced_mines_ammo_factor.equipment_for_ammo_method = "Has_enhanced_mine_ejector";
        enhanced_mines_ammo_factor.is_ammo = true;
        enhanced_mines_ammo_factor.f = 20;
        enhanced_mines_ammo_factor.max_ammo_count = 20;
        enhanced_mines_ammo_factor.f_no_ammo = 1000;
        enhanced_mines_ammo_factor.one_time_buy_count = 10;
        enhanced_mines_ammo_factor.f_not_installed_ratio = 0.01f;

        Weight_factor timer_mines_ammo_factor = new Weight_factor();
        timer_mines_ammo_factor.target_method = "Timer_mines";
        timer_mines_ammo_factor.equipment_for_ammo_installed_method = "Installed_timer_mine_ejector";
        timer_mines_ammo_factor.equipment_for_ammo_method = "Has_timer_mine_ejector";
        timer_mines_ammo_factor.is_ammo = true;
        timer_mines_ammo_factor.f = 20;
        timer_mines_ammo_factor.max_ammo_count = 20;
        timer_mines_ammo_factor.f_no_ammo = 1000;
        timer_mines_ammo_factor.one_time_buy_count = 10;
        timer_mines_ammo_factor.f_not_installed_ratio = 0.01f;

        Weight_factor nitros_ammo_factor = new Weight_factor();
        nitros_ammo_factor.target_method = "Nitros";
        nitros_ammo_factor.equipment_for_ammo_method = "Nitro_upgrades";
        nitros_ammo_factor.is_ammo = true;
        nitros_ammo_factor.f = 20;
        nitros_ammo_factor.max_ammo_count = 20;
        nitros_ammo_factor.f_no_ammo = 1000;
        nitros_ammo_factor.one_time_buy_count = 10;
    }

    /// <summary>
    /// Style 2 weights: engine and tires lead, and all mine gear and mine ammo weigh 0. Jump
    /// pneumatics and pneumatic jumps are added instead, matching the style 2 back slot, which fits
    /// only pneumatics.
    /// </summary>
    private void ShoppingVariant3()
    {


        Weight_factor engine_upgrades_factor = new Weight_factor();
        engine_upgrades_factor.is_upgrade = true;
        engine_upgrades_factor.target_method = "Engine_upgrades";
        engine_upgrades_factor.f_mk[0] = 80;
        engine_upgrades_factor.f_mk[1] = 75;
        engine_upgrades_factor.f_mk[2] = 60;
        engine_upgrades_factor.f_mk[3] = 50;

        Weight_factor tires_upgrades_factor = new Weight_factor();
        tires_upgrades_factor.is_upgrade = true;
        tires_upgrades_factor.target_method = "Tires_upgrades";
        tires_upgrades_factor.f_mk[0] = 70;
        tires_upgrades_factor.f_mk[1] = 65;
        tires_upgrades_factor.f_mk[2] = 50;
        tires_upgrades_factor.f_mk[3] = 45;

        Weight_factor nitro_upgrades_factor = new Weight_factor();
        nitro_upgrades_factor.is_upgrade = true;
        nitro_upgrades_factor.target_method = "Nitro_upgrades";
        nitro_upgrades_factor.f_mk[0] = 70;
        nitro_upgrades_factor.f_mk[1] = 60;
        nitro_upgrades_factor.f_mk[2] = 50;
        nitro_upgrades_factor.f_mk[3] = 40;

        Weight_factor active_armor_upgrades_factor = new Weight_factor();
        active_armor_upgrades_factor.is_upgrade = true;
        active_armor_upgrades_factor.target_method = "Active_armor_upgrades";
        active_armor_upgrades_factor.f_mk[0] = 50;
        active_armor_upgrades_factor.f_mk[1] = 45;
        active_armor_upgrades_factor.f_mk[2] = 35;
        active_armor_upgrades_factor.f_mk[3] = 30;

        Weight_factor has_rocket_luncher_factor = new Weight_factor();
        has_rocket_luncher_factor.target_method = "Has_rocket_luncher";
        has_rocket_luncher_factor.blocked_by_equipment[0] = "Has_guidance_rocket_luncher";
        has_rocket_luncher_factor.is_equipment = true;
        has_rocket_luncher_factor.f = 80;

        Weight_factor has_mine_ejector_factor = new Weight_factor();
        has_mine_ejector_factor.target_method = "Has_mine_ejector";
        has_mine_ejector_factor.is_equipment = true;
        // A weight of 0 leaves the entry in the list but gives it an empty interval, so
        // CalculateShopping can never draw it.
        has_mine_ejector_factor.f = 0;

        Weight_factor has_guidance_rocket_luncher_factor = new Weight_factor();
        has_guidance_rocket_luncher_factor.target_method = "Has_guidance_rocket_luncher";
        has_guidance_rocket_luncher_factor.is_equipment = true;
        has_guidance_rocket_luncher_factor.f = 80;

        Weight_factor has_enhanced_mine_ejector_factor = new Weight_factor();
        has_enhanced_mine_ejector_factor.target_method = "Has_enhanced_mine_ejector";
        has_enhanced_mine_ejector_factor.is_equipment = true;
        has_enhanced_mine_ejector_factor.f = 0;

        Weight_factor has_timer_mine_ejector_factor = new Weight_factor();
        has_timer_mine_ejector_factor.target_method = "Has_timer_mine_ejector";
        has_timer_mine_ejector_factor.is_equipment = true;
        has_timer_mine_ejector_factor.f = 0;

        // Only this style sets up a jump pneumatics entry.
        Weight_factor has_jump_pneumatics_factor = new Weight_factor();
        has_jump_pneumatics_factor.target_method = "Has_jump_pneumatics";
        has_jump_pneumatics_factor.is_equipment = true;
        has_jump_pneumatics_factor.f = 70;

        Weight_factor rockets_ammo_factor = new Weight_factor();
        rockets_ammo_factor.target_method = "Rockets";
        rockets_ammo_factor.equipment_for_ammo_installed_method = "Installed_rocket_luncher";
        rockets_ammo_factor.equipment_for_ammo_method = "Has_rocket_luncher";
        rockets_ammo_factor.is_ammo = true;
        rockets_ammo_factor.f = 20;
        rockets_ammo_factor.max_ammo_count = 20;
        rockets_ammo_factor.f_no_ammo = 1000;
        rockets_ammo_factor.one_time_buy_count = 10;
        rockets_ammo_factor.f_not_installed_ratio = 0.01f;

        Weight_factor guidance_rockets_ammo_factor = new Weight_factor();
        guidance_rockets_ammo_factor.target_method = "Guidance_rockets";
        guidance_rockets_ammo_factor.equipment_for_ammo_installed_method = "Installed_guidance_rocket_luncher";
        guidance_rockets_ammo_factor.equipment_for_ammo_method = "Has_guidance_rocket_luncher";
        guidance_rockets_ammo_factor.is_ammo = true;
        guidance_rockets_ammo_factor.f = 20;
        guidance_rockets_ammo_factor.max_ammo_count = 20;
        guidance_rockets_ammo_factor.f_no_ammo = 1000;
        guidance_rockets_ammo_factor.one_time_buy_count = 10;
        guidance_rockets_ammo_factor.f_not_installed_ratio = 0.01f;

        Weight_factor mines_ammo_factor = new Weight_factor();
        mines_ammo_factor.target_method = "Mines";
        mines_ammo_factor.equipment_for_ammo_installed_method = "Installed_mine_ejector";
        mines_ammo_factor.equipment_for_ammo_method = "Has_mine_ejector";
        mines_ammo_factor.is_ammo = true;
        mines_ammo_factor.f = 0;
        mines_ammo_factor.max_ammo_count = 20;
        // Zero even for empty stock, so mines are never drawn in this style.
        mines_ammo_factor.f_no_ammo = 0;
        mines_ammo_factor.one_time_buy_count = 10;
        mines_ammo_factor.f_not_installed_ratio = 0.01f;

        Weight_factor enhanced_mines_ammo_factor = new Weight_factor();
        enhanced_mines_ammo_factor.target_method = "Enhanced_mines";
        enhanced_mines_ammo_factor.equipment_for_ammo_installed_method = "Installed_enhanced_mine_ejector";
        enhanced_mines_ammo_factor.equipment_for_ammo_method = "Has_enhanced_mine_ejector";
        enhanced_mines_ammo_factor.is_ammo = true;
        enhanced_mines_ammo_factor.f = 0;
        enhanced_mines_ammo_factor.max_ammo_count = 20;
        enhanced_mines_ammo_factor.f_no_ammo = 0;
        enhanced_mines_ammo_factor.one_time_buy_count = 10;
        enhanced_mines_ammo_factor.f_not_installed_ratio = 0.01f;

        Weight_factor timer_mines_ammo_factor = new Weight_factor();
        timer_mines_ammo_factor.target_method = "Timer_mines";
        timer_mines_ammo_factor.equipment_for_ammo_installed_method = "Installed_timer_mine_ejector";
        timer_mines_ammo_factor.equipment_for_ammo_method = "Has_timer_mine_ejector";
        timer_mines_ammo_factor.is_ammo = true;
        timer_mines_ammo_factor.f = 0;
        timer_mines_ammo_factor.max_ammo_count = 20;
        timer_mines_ammo_factor.f_no_ammo = 0;
        timer_mines_ammo_factor.one_time_buy_count = 10;
        timer_mines_ammo_factor.f_not_installed_ratio = 0.01f;

        // Pneumatic jumps follow the same ammo rules as rockets, but with a base weight of 30
        // instead of 20.
        Weight_factor pneumatic_jumps_ammo_factor = new Weight_factor();
        pneumatic_jumps_ammo_factor.target_method = "Pneumatic_jumps";
        pneumatic_jumps_ammo_factor.equipment_for_ammo_installed_method = "Installed_jump_pneumatics";
        pneumatic_jumps_ammo_factor.equipment_for_ammo_method = "Has_jump_pneumatics";
        pneumatic_jumps_ammo_factor.is_ammo = true;
        pneumatic_jumps_ammo_factor.f = 30;
        pneumatic_jumps_ammo_factor.max_ammo_count = 20;
        pneumatic_jumps_ammo_factor.f_no_ammo = 1000;
        pneumatic_jumps_ammo_factor.one_time_buy_count = 10;
        pneumatic_jumps_ammo_factor.f_not_installed_ratio = 0.01f;

        Weight_factor nitros_ammo_factor = new Weight_factor();
        nitros_ammo_factor.target_method = "Nitros";
        nitros_ammo_factor.equipment_for_ammo_method = "Nitro_upgrades";
        nitros_ammo_factor.is_ammo = true;
        nitros_ammo_factor.f = 20;
        nitros_ammo_factor.max_ammo_count = 20;
        nitros_ammo_factor.f_no_ammo = 1000;
        nitros_ammo_factor.one_time_buy_count = 10;
    }

    /// <summary>
    /// Runs one purchase step. It filters Weight_factor.factors down to affordable, eligible
    /// candidates, lays their weights end to end on a number line, draws a uniform random point and
    /// buys the candidate whose interval holds it. It returns false only when no candidate
    /// survives; true means the list was non-empty, not that something was bought.
    /// </summary>
    public bool CalculateShopping()
    {
        // Running end of the number line. Each surviving candidate takes the range from
        // uniform_distr_end up to uniform_distr_end plus its weight.
        float uniform_distr_end = 0f;

        // Walks backwards so that RemoveAt(r) never shifts an entry not yet visited. Intervals are
        // therefore handed out in reverse list order, and the last surviving entry starts at 0.
        for (int r = Weight_factor.factors.Count - 1; r >= 0; r--)
        {
            Weight_factor factor = Weight_factor.factors[r];

            // Apply dynamic weight factor based on cost
            int cost = -1;
            // Price lookup: the first shop button whose item_name equals the factor's target
            // property supplies the cost. If none matches, cost stays -1 and factor.cost keeps its
            // previous value.
            for (int i = 0; i < BuyItemButtonScript.buy_buttons.Count; i++)
            {
                BuyItemButtonScript script = BuyItemButtonScript.buy_buttons[i];
                if (script.item_name == factor.target_method)
                {
                    if (script.is_upgrade)
                    {
                        // The upgrade price depends on the current level, read by reflection. For
                        // example, Engine_upgrades at 2 with max_upgrade_stages 4 costs
                        // upgrades_cost[2]; at level 4 no price is set and cost stays -1.
                        int current_level = (int)this.GetType().GetProperty(script.item_name).GetValue(this, null);
                        factor.current_upgrade_index = current_level;
                        factor.max_upgrade_index = script.max_upgrade_stages;
                        if (factor.current_upgrade_index <= (factor.max_upgrade_index - 1))
                        {
                            cost = script.upgrades_cost[current_level];
                        }
                    }
                    // Equipment and ammo use the button's flat cost; for ammo, the purchase below
                    // treats this as the price of one unit.
                    if (script.is_equipment)
                    {
                        cost = script.cost;
                    }
                    if (script.is_ammo)
                    {
                        cost = script.cost;
                    }
                    factor.cost = cost;
                    break;
                }
            }
            // Drops anything the rival cannot afford. A cost of -1 never triggers this while cash
            // is non-negative, so maxed upgrades are removed by the upgrade check further down
            // instead.
            if (Cash < cost)
            {
                Weight_factor.factors.RemoveAt(r);
                continue;
            }

            // Dont install duplicates
            if (factor.is_equipment)
            {
                // Owned equipment is never offered again. The value is cast to bool, so
                // target_method must name a bool property.
                bool already_owned = (bool)this.GetType().GetProperty(factor.target_method).GetValue(this, null);
                if (already_owned)
                {
                    Weight_factor.factors.RemoveAt(r);
                    continue;
                }
                // Four blocker slots are checked, and a null slot is skipped. Owning any listed
                // item removes the candidate, for example a plain rocket launcher once
                // Has_guidance_rocket_luncher is true.
                bool blocked_by_other_equipment = false;
                if (factor.blocked_by_equipment[0] != null)
                {
                    bool blocker_owned = (bool)this.GetType().GetProperty(factor.blocked_by_equipment[0]).GetValue(this, null);
                    if (blocker_owned)
                    {
                        blocked_by_other_equipment = true;
                    }
                }
                if (factor.blocked_by_equipment[1] != null)
                {
                    bool blocker_owned = (bool)this.GetType().GetProperty(factor.blocked_by_equipment[1]).GetValue(this, null);
                    if (blocker_owned)
                    {
                        blocked_by_other_equipment = true;
                    }
                }
                if (factor.blocked_by_equipment[2] != null)
                {
                    bool blocker_owned = (bool)this.GetType().GetProperty(factor.blocked_by_equipment[2]).GetValue(this, null);
                    if (blocker_owned)
                    {
                        blocked_by_other_equipment = true;
                    }
                }
                if (factor.blocked_by_equipment[3] != null)
                {
                    bool blocker_owned = (bool)this.GetType().GetProperty(factor.blocked_by_equipment[3]).GetValue(this, null);
                    if (blocker_owned)
                    {
                        blocked_by_other_equipment = true;
                    }
                }
                if (blocked_by_other_equipment)
                {
                    Weight_factor.factors.RemoveAt(r);
                    continue;
                }
            }
            if (factor.is_upgrade)
            {
                int current_level = (int)this.GetType().GetProperty(factor.target_method).GetValue(this, null);
                // Removes upgrades already at the top stage. For example, max_upgrade_index 4
                // allows levels 0 to 3; at level 4 the test is 4 > 3 and the entry goes.
                if (factor.current_upgrade_index > (factor.max_upgrade_index - 1))
                {
                    Weight_factor.factors.RemoveAt(r);
                    continue;
                }
            }
            if (factor.is_ammo)
            {
                // Ammo waits until the second round, so the first round's gear can be fitted
                // before ammo weights are judged.
                if (first_shopping_calculation)
                {
                    Weight_factor.factors.RemoveAt(r);
                    continue;
                }
                int stock = (int)this.GetType().GetProperty(factor.target_method).GetValue(this, null);
                // Stock at or above the cap blocks further buying. A single purchase can still
                // push stock past the cap, since the cap is checked only here, before buying.
                if (stock >= factor.max_ammo_count)
                {
                    Weight_factor.factors.RemoveAt(r);
                    continue;
                }
                // Every ammo type except Nitros requires the matching gear to be owned, whether
                // fitted or not.
                if (factor.target_method != "Nitros")
                {
                    bool has_equipment = (bool)this.GetType().GetProperty(factor.equipment_for_ammo_method).GetValue(this, null);
                    if (has_equipment == false)
                    {
                        Weight_factor.factors.RemoveAt(r);
                        continue;
                    }
                }
                else
                {
                    // Nitros need at least one nitro upgrade instead.
                    int nitro_upgrades = (int)this.GetType().GetProperty(factor.equipment_for_ammo_method).GetValue(this, null);
                    if (nitro_upgrades == 0)
                    {
                        Weight_factor.factors.RemoveAt(r);
                        continue;
                    }
                }
            }

            // Reached only by candidates that survived filtering without a price. They are logged
            // but still take part in the draw.
            if (cost < 0)
            {
                Debug.LogError("nie znaleziono odpowiedniej ceny dla wskaznika wagi zakupów");
            }

            // Calculate dynamic weight factors
            factor.temp_low_v = uniform_distr_end;
            // Upgrade weight comes from f_mk at the current level; for example, the style 0 engine
            // at level 1 weighs 65.
            if (factor.is_upgrade)
            {
                factor.temp_high_v = factor.f_mk[factor.current_upgrade_index];
            }
            if (factor.is_equipment)
            {
                factor.temp_high_v = factor.f;
            }
            // Ammo weight, traced for rockets in style 0: stock 0 with the launcher fitted gives
            // 1000, and stock 5 gives 20. With the launcher owned but not fitted the weight is 20
            // * 0.01 = 0.2 whatever the stock, because the ratio is applied to f, not to
            // f_no_ammo.
            if (factor.is_ammo)
            {
                int stock = (int)this.GetType().GetProperty(factor.target_method).GetValue(this, null);
                if (stock == 0)
                {
                    factor.temp_high_v = factor.f_no_ammo;
                }
                else
                {
                    factor.temp_high_v = factor.f;
                }
                if (factor.target_method != "Nitros")
                {
                    bool is_installed = (bool)this.GetType().GetProperty(factor.equipment_for_ammo_installed_method).GetValue(this, null);
                    if (is_installed == false)
                    {
                        factor.temp_high_v = factor.f * factor.f_not_installed_ratio;
                    }
                }
            }
            // Turns the weight into the interval's upper bound. For example, two survivors, B last
            // in the list weighing 50 and A before it weighing 70, get B from 0 to 50 and A from
            // 50 to 120, and uniform_distr_end ends at 120.
            factor.temp_high_v = factor.temp_low_v + factor.temp_high_v;
            uniform_distr_end = factor.temp_high_v;
        }

        // Nothing affordable or eligible is left. DoShopping treats this as the end of shopping
        // after its first round.
        if (Weight_factor.factors.Count == 0)
        {
            return false;
        }

        // Randomly select item from list
        float randomNumber = UnityEngine.Random.Range(0f, uniform_distr_end);
        // A point matches when low <= point < high, so zero-weight entries can never match. If
        // every remaining weight is 0 the range collapses to 0 and nothing is bought, yet true is
        // still returned. Range with float arguments can also return its upper bound, which
        // matches no interval. Continuing the example, a draw of 60 buys A.
        for (int i = 0; i < Weight_factor.factors.Count; i++)
        {
            Weight_factor factor = Weight_factor.factors[i];
            if (randomNumber >= factor.temp_low_v)
            {
                if (randomNumber < factor.temp_high_v)
                {
                    if (factor.is_ammo)
                    {
                        // Cash / factor.cost is integer division, so the count is already rounded
                        // down before CeilToInt sees it. For example, cash 250 at cost 30 gives 8
                        // units, within the one_time_buy_count cap of 10, and leaves 10 cash.
                        int new_count = Mathf.CeilToInt(Cash / factor.cost);
                        if (new_count > factor.one_time_buy_count)
                        {
                            new_count = factor.one_time_buy_count;
                        }
                        Cash -= new_count * factor.cost;
                        int stock = (int)this.GetType().GetProperty(factor.target_method).GetValue(this, null);
                        // Adds the new units to the current stock through the same property named
                        // by target_method.
                        this.GetType().GetProperty(factor.target_method).SetValue(this, stock + new_count, null);
                    }
                    if (factor.is_equipment)
                    {
                        // Equipment and upgrades cost one price each. The upgrade sets the level
                        // to current_upgrade_index + 1, using the level recorded during the price
                        // lookup above.
                        Cash -= factor.cost;
                        this.GetType().GetProperty(factor.target_method).SetValue(this, true, null);
                    }
                    if (factor.is_upgrade)
                    {
                        Cash -= factor.cost;
                        this.GetType().GetProperty(factor.target_method).SetValue(this, factor.current_upgrade_index+1, null);
                    }
                    break;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Writes every public property plus choosen_index under keys of the form
    /// Opponent_&lt;prefix&gt;_&lt;property&gt;. LoadOpponents reads prefixes 0 to count - 1, so
    /// rivals must be saved with their list position as prefix for a later load to find them. The
    /// body always returns true.
    /// </summary>
    public bool Save(string prefix)
    {
        //data
        ES2.Save(this.Name, "Opponent_" + prefix + "_Name");
        ES2.Save(this.Nationality, "Opponent_" + prefix + "_Nationality");
        ES2.Save(this.Car_color, "Opponent_" + prefix + "_Car_color");
        ES2.Save(this.Agressiveness, "Opponent_" + prefix + "_Agressiveness");
        ES2.Save(this.Cash, "Opponent_" + prefix + "_Cash");
        ES2.Save(this.Points, "Opponent_" + prefix + "_Points");
        ES2.Save(this.Wins, "Opponent_" + prefix + "_Wins");
        ES2.Save(this.Rockets, "Opponent_" + prefix + "_Rockets");
        ES2.Save(this.Guidance_rockets, "Opponent_" + prefix + "_Guidance_rockets");
        ES2.Save(this.Mines, "Opponent_" + prefix + "_Mines");
        ES2.Save(this.Enhanced_mines, "Opponent_" + prefix + "_Enhanced_mines");
        ES2.Save(this.Timer_mines, "Opponent_" + prefix + "_Timer_mines");
        ES2.Save(this.Nitros, "Opponent_" + prefix + "_Nitros");
        ES2.Save(this.Pneumatic_jumps, "Opponent_" + prefix + "_Pneumatic_jumps");
        ES2.Save(this.Has_rocket_luncher, "Opponent_" + prefix + "_Has_rocket_luncher");
        ES2.Save(this.Has_guidance_rocket_luncher, "Opponent_" + prefix + "_Has_guidance_rocket_luncher");
        ES2.Save(this.Has_mine_ejector, "Opponent_" + prefix + "_Has_mine_ejector");
        ES2.Save(this.Has_enhanced_mine_ejector, "Opponent_" + prefix + "_Has_enhanced_mine_ejector");
        ES2.Save(this.Has_timer_mine_ejector, "Opponent_" + prefix + "_Has_timer_mine_ejector");
        ES2.Save(this.Has_jump_pneumatics, "Opponent_" + prefix + "_Has_jump_pneumatics");
        ES2.Save(this.Installed_rocket_luncher, "Opponent_" + prefix + "_Installed_rocket_luncher");
        ES2.Save(this.Installed_guidance_rocket_luncher, "Opponent_" + prefix + "_Installed_guidance_rocket_luncher");
        ES2.Save(this.Installed_mine_ejector, "Opponent_" + prefix + "_Installed_mine_ejector");
        ES2.Save(this.Installed_enhanced_mine_ejector, "Opponent_" + prefix + "_Installed_enhanced_mine_ejector");
        ES2.Save(this.Installed_timer_mine_ejector, "Opponent_" + prefix + "_Installed_timer_mine_ejector");
        ES2.Save(this.Installed_jump_pneumatics, "Opponent_" + prefix + "_Installed_jump_pneumatics");
        ES2.Save(this.Engine_upgrades, "Opponent_" + prefix + "_Engine_upgrades");
        ES2.Save(this.Tires_upgrades, "Opponent_" + prefix + "_Tires_upgrades");
        ES2.Save(this.Nitro_upgrades, "Opponent_" + prefix + "_Nitro_upgrades");
        ES2.Save(this.Active_armor_upgrades, "Opponent_" + prefix + "_Active_armor_upgrades");
        ES2.Save(this.Front_equipment_slot, "Opponent_" + prefix + "_Front_equipment_slot");
        ES2.Save(this.Back_equipment_slot, "Opponent_" + prefix + "_Back_equipment_slot");
        // Saving the row keeps the buying style after a reload; shopping_installtaion_variant
        // itself is static and is not stored.
        ES2.Save(this.choosen_index, "Opponent_" + prefix + "_choosen_index");

        return true;
    }

    /// <summary>
    /// Rebuilds count rivals from the keys written by Save, buying style included.
    /// </summary>
    public static List<Opponent> LoadOpponents(int count)
    {
        List<Opponent> opponents = new List<Opponent>();

        // Reads prefixes "0" up to count - 1, and reads each key with the type Save wrote it as,
        // so the two methods must stay in step whenever a property is added or renamed.
        for (int i = 0; i < count; i++)
        {
            // The empty slots set by the constructor are overwritten by the loaded slot strings
            // below.
            Opponent opp = new Opponent();

            string prefix = i.ToString();

            //data
            opp.Name = ES2.Load<string>("Opponent_" + prefix + "_Name");
            opp.Nationality = ES2.Load<string>("Opponent_" + prefix + "_Nationality");
            opp.Car_color = ES2.Load<string>("Opponent_" + prefix + "_Car_color");
            opp.Agressiveness = ES2.Load<float>("Opponent_" + prefix + "_Agressiveness");
            opp.Cash = ES2.Load<int>("Opponent_" + prefix + "_Cash");
            opp.Points = ES2.Load<int>("Opponent_" + prefix + "_Points");
            opp.Wins = ES2.Load<int>("Opponent_" + prefix + "_Wins");
            opp.Rockets = ES2.Load<int>("Opponent_" + prefix + "_Rockets");
            opp.Guidance_rockets = ES2.Load<int>("Opponent_" + prefix + "_Guidance_rockets");
            opp.Mines = ES2.Load<int>("Opponent_" + prefix + "_Mines");
            opp.Enhanced_mines = ES2.Load<int>("Opponent_" + prefix + "_Enhanced_mines");
            opp.Timer_mines = ES2.Load<int>("Opponent_" + prefix + "_Timer_mines");
            opp.Nitros = ES2.Load<int>("Opponent_" + prefix + "_Nitros");
            opp.Pneumatic_jumps = ES2.Load<int>("Opponent_" + prefix + "_Pneumatic_jumps");
            opp.Has_rocket_luncher = ES2.Load<bool>("Opponent_" + prefix + "_Has_rocket_luncher");
            opp.Has_guidance_rocket_luncher = ES2.Load<bool>("Opponent_" + prefix + "_Has_guidance_rocket_luncher");
            opp.Has_mine_ejector = ES2.Load<bool>("Opponent_" + prefix + "_Has_mine_ejector");
            opp.Has_enhanced_mine_ejector = ES2.Load<bool>("Opponent_" + prefix + "_Has_enhanced_mine_ejector");
            opp.Has_timer_mine_ejector = ES2.Load<bool>("Opponent_" + prefix + "_Has_timer_mine_ejector");
            opp.Has_jump_pneumatics = ES2.Load<bool>("Opponent_" + prefix + "_Has_jump_pneumatics");
            opp.Installed_rocket_luncher = ES2.Load<bool>("Opponent_" + prefix + "_Installed_rocket_luncher");
            opp.Installed_guidance_rocket_luncher = ES2.Load<bool>("Opponent_" + prefix + "_Installed_guidance_rocket_luncher");
            opp.Installed_mine_ejector = ES2.Load<bool>("Opponent_" + prefix + "_Installed_mine_ejector");
            opp.Installed_enhanced_mine_ejector = ES2.Load<bool>("Opponent_" + prefix + "_Installed_enhanced_mine_ejector");
            opp.Installed_timer_mine_ejector = ES2.Load<bool>("Opponent_" + prefix + "_Installed_timer_mine_ejector");
            opp.Installed_jump_pneumatics = ES2.Load<bool>("Opponent_" + prefix + "_Installed_jump_pneumatics");
            opp.Engine_upgrades = ES2.Load<int>("Opponent_" + prefix + "_Engine_upgrades");
            opp.Tires_upgrades = ES2.Load<int>("Opponent_" + prefix + "_Tires_upgrades");
            opp.Nitro_upgrades = ES2.Load<int>("Opponent_" + prefix + "_Nitro_upgrades");
            opp.Active_armor_upgrades = ES2.Load<int>("Opponent_" + prefix + "_Active_armor_upgrades");
            opp.Front_equipment_slot = ES2.Load<string>("Opponent_" + prefix + "_Front_equipment_slot");
            opp.Back_equipment_slot = ES2.Load<string>("Opponent_" + prefix + "_Back_equipment_slot");
            // A save written before this key existed keeps style 0.
            if (ES2.Exists("Opponent_" + prefix + "_choosen_index"))
                opp.choosen_index = ES2.Load<int>("Opponent_" + prefix + "_choosen_index");

            // Rivals are returned in prefix order, matching the positions they were saved from.
            opponents.Add(opp);
        }
        
        return opponents;
    }

}
