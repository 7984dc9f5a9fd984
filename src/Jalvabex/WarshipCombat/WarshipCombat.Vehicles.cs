/*
 * Fills the warship combat screen's boarding dialog, starfighter summary panel and starfighter
 * dispatch dialog from counters kept on the class (BP, capsules, charge, launched counts) and, for
 * the dispatch dialog, from the "my_hanger" list in a parsed response dictionary. Each UI block is
 * guarded by its own null check that only logs a warning, so one unassigned reference leaves the
 * rest of the panel working. applyDialogVehicleData rebuilds the hangar rows from a template on
 * every call, tracking the copies in listResetVehicle so the next call can destroy them. Tapping a
 * row stores targetHangerId and highlights it through setTargetVehicle. The dialog's main button
 * then posts that id to the sally or sally_cancel endpoint.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
namespace Jalvabex.WarshipCombat {
    public partial class WarshipCombat : MonoBehaviour {
        //白兵戦情報表示
        private void applyDialogAbordageData(IDictionary dictionary){
            // Title and description are set only when both text references exist; otherwise only a
            // warning is logged and the later blocks still run.
            if(DialogAbordage.BaseInfo.TextTitle==null || DialogAbordage.BaseInfo.TextDescription==null){
                Debug.LogWarning("AbordageInfo.BaseInfo is not assigned.");
            } else {
                DialogAbordage.BaseInfo.TextTitle.text = getLang("GUILD_WARSHIP_BATTLE_CAPS_BORDING_ATTACK_DIALOG_ENABLE_TITLE");
                DialogAbordage.BaseInfo.TextDescription.text = getLang("GUILD_WARSHIP_BATTLE_TXT_BORDING_ATTACK_DIALOG_ENABLE");
            }

            if(DialogAbordage.ButtonAbordageInfo.ButtonElement==null || DialogAbordage.ButtonAbordageInfo.TextButton==null){
                Debug.LogWarning("AbordageInfo.ButtonAbordageInfo is not assigned.");
            } else {
                DialogAbordage.ButtonAbordageInfo.TextButton.text = getLang("CAPS_GOBATTLE");
                // Listeners are cleared before one is added, so calling this method again does not
                // stack handlers and fire the navigation more than once per click.
                DialogAbordage.ButtonAbordageInfo.ButtonElement.onClick.RemoveAllListeners();
                DialogAbordage.ButtonAbordageInfo.ButtonElement.onClick.AddListener(delegate () {
                    USnd.AudioManager.Play("se_guild_redbutton");
                    // Plays the button sound, then asks the controller to load the boarding
                    // confirmation page built from the network manager's base URI.
                    Jalvabex.Controllers.Controller.LoadUrl(Jalvabex.Core.NetworkManager.GetUri("guild/event/warship_combat/abordage_add/confirm"), null, true);
                });
            }
            if(DialogAbordage.BpNumInfo.TextMax==null || DialogAbordage.BpNumInfo.TextNow==null || DialogAbordage.TextBp==null || DialogAbordage.ImageBpGauge==null){
                Debug.LogWarning("DialogAbordage Bp Info is not assigned.");
            } else {
                DialogAbordage.BpNumInfo.TextMax.text = "/" + maxBp.ToString();
                DialogAbordage.BpNumInfo.TextNow.text = nowBp.ToString();
                DialogAbordage.TextBp.text = getLang("CAPS_BP");
                // The fill is the BP ratio computed in float, so integer truncation does not
                // apply: nowBp 30 with maxBp 120 gives 0.25.
                DialogAbordage.ImageBpGauge.fillAmount = (float)nowBp / (float)maxBp;
            }
            if(DialogAbordage.TextBpCapsule==null || DialogAbordage.TextBpCapsuleNum==null){
                Debug.LogWarning("DialogAbordage BpCapsule Info is not assigned.");
            } else {
                DialogAbordage.TextBpCapsule.text = getLang("GUILD_WARSHIP_BATTLE_CAMEL_BP_CAPSULE");
                // String concatenation calls ToString on the capsule count, so 3 shows as "×3".
                DialogAbordage.TextBpCapsuleNum.text = "×" + nowBpCapsule;
            }
            // Only the bool result of setDialogClose is checked here; false just logs a warning.
            if(!setDialogClose(DialogAbordage.BaseInfo, false)){
                Debug.LogWarning("DialogAbordage setDialogClose failed.");
            }
            if(DialogAbordage.RoleButtonInfo.TextButton==null || DialogAbordage.RoleButtonInfo.ButtonElement==null){
                Debug.LogWarning("DialogAbordage.RoleButtonInfo is not assigned.");
            } else {
                DialogAbordage.RoleButtonInfo.TextButton.text = getLang("LEGION_ROLE_TITLE_CAMEL_LEGION_ROLES");
                // The delegate handed to setDialogOpen calls setRoleDialogInfo with the key
                // "Abordage". A false result from either call is only logged.
                if(!setDialogOpen(DialogAbordage.RoleButtonInfo.ButtonElement, DialogRole.BaseInfo, delegate () {
                    if(!setRoleDialogInfo("Abordage")){
                        Debug.LogWarning("Abordage setRoleDialogInfo is failed.");
                    }
                })){
                    Debug.LogWarning("DialogAbordage setDialogOpen failed.");
                }
            }
        }
        
        //艦載機情報表示
        private void applyVehicleSallyData(IDictionary dictionary){
            if(VehicleInfo.TextName==null){
                Debug.LogWarning("VehicleInfo.TextName is not assigned.");
            } else {
                VehicleInfo.TextName.text = getLang("GUILD_WARSHIP_BATTLE_CAPS_STARFIGHTER_BUTTON");
            }
            if(VehicleInfo.TextState==null){
                Debug.LogWarning("VehicleInfo.TextState is not assigned.");
            } else {
                VehicleInfo.TextState.text = getLang("GUILD_WARSHIP_BATTLE_CAMEL_STARFIGHTER_READY");
                // The "ready" state text is always written but only shown while isSallyVehicle is
                // true.
                VehicleInfo.TextState.gameObject.SetActive(isSallyVehicle);
            }
            if(VehicleInfo.TextSally==null){
                Debug.LogWarning("VehicleInfo.TextSally is not assigned.");
            } else {
                VehicleInfo.TextSally.text = getLang("GUILD_WARSHIP_BATTLE_CAPS_LAUNCHED_STARFIGHTER_NUM");
            }
            if(VehicleInfo.VehicleSallyNumInfo.TextNow==null || VehicleInfo.VehicleSallyNumInfo.TextMax==null){
                Debug.LogWarning("VehicleInfo.VehicleSallyNumInfo is not assigned.");
            } else {
                VehicleInfo.VehicleSallyNumInfo.TextNow.text = nowSallyVehicle.ToString();
                // The max part has a leading space (" /") here, unlike the "/" prefix used in the
                // dispatch dialog.
                VehicleInfo.VehicleSallyNumInfo.TextMax.text = " /"+maxSallyVehicle.ToString();
            }
            if(VehicleInfo.GameObjectDisable==null || VehicleInfo.ButtonElement==null){
                Debug.LogWarning("VehicleInfo.GameObjectDisable or ButtonElement is not assigned.");
            } else {
                // The button opens the dispatch dialog when there is positive charge or a
                // starfighter is already launched. A launched starfighter therefore keeps the
                // dialog reachable even with zero charge.
                if(nowVehicleCharge > 0 || isSallyVehicle){
                    VehicleInfo.GameObjectDisable.SetActive(false);
                    // On opening, the list scroll is reset to the top; in a Unity ScrollRect a
                    // verticalNormalizedPosition of 1 is the top edge.
                    if(!setDialogOpen(VehicleInfo.ButtonElement, DialogVehicle.BaseInfo, delegate () {
                        if(DialogVehicle.ScrollRectElement != null){
                            DialogVehicle.ScrollRectElement.verticalNormalizedPosition = 1;
                        }
                    })){
                        Debug.LogWarning("DialogVehicle setDialogOpen failed.");
                    }
                } else {
                    // The disabled overlay is shown and the button is rewired to explain why
                    // dispatch is unavailable.
                    VehicleInfo.GameObjectDisable.SetActive(true);
                    var titleText = getLang("GUILD_WARSHIP_BATTLE_CAMEL_STARFIGHTER_ENABLE_DISPATCH");
                    var dialogText = string.Empty;
                    // Reasons are tested in order and the first match wins: empty hangar, then
                    // charge below oneSharePower, then launch limit reached. With nowHangerNum 3,
                    // nowVehicleCharge 0 and oneSharePower 10, the requirement text is chosen.
                    if(nowHangerNum==0){
                        dialogText = getLang("GUILD_WARSHIP_BATTLE_TXT_STARFIGHTER_DIALOG_NO_VEHICLE");
                    } else if(nowVehicleCharge < oneSharePower){
                        dialogText = getLang("GUILD_WARSHIP_BATTLE_TXT_STARFIGHTER_DIALOG_DISPATCH_REQUIREMENT");
                    } else if(nowSallyVehicle >= maxSallyVehicle){
                        // The localized template receives maxSallyVehicle as its format argument.
                        dialogText = string.Format(getLang("GUILD_WARSHIP_BATTLE_TXT_STARFIGHTER_DIALOG_DISPATCH_LIMIT"), maxSallyVehicle.ToString());
                    }
                    // Listeners are cleared in every case. If no reason matched, dialogText stays
                    // empty, no dialog is attached, and the button does nothing.
                    VehicleInfo.ButtonElement.onClick.RemoveAllListeners();
                    if(dialogText.Length > 0 && !setCommonDialogOpen(VehicleInfo.ButtonElement, titleText, dialogText)){
                        Debug.LogWarning("DialogVehicle setCommonDialogOpen failed.");
                    }
                }
            }
        }

        private void applyDialogVehicleData(IDictionary dictionary){
            // The dictionary is local but captured by the sally button closures below. Each click
            // adds "hanger_id", posts, then clears it, so the next Add does not meet an existing
            // key.
            var postDataDict = new Dictionary<string, string>();
            if(DialogVehicle.BaseInfo.TextTitle==null){
                Debug.LogWarning("DialogVehicle.BaseInfo is not assigned.");
            } else {
                DialogVehicle.BaseInfo.TextTitle.text = getLang("GUILD_WARSHIP_BATTLE_CAPS_STARFIGHTER_DIALOG_DISPATCH_TITLE");
            }
            if(DialogVehicle.TextChargeNumTitle==null){
                Debug.LogWarning("DialogVehicle.TextChargeNumTitle is not assigned.");
            } else {
                DialogVehicle.TextChargeNumTitle.text = getLang("GUILD_WARSHIP_BATTLE_CAPS_CHARGE_DIALOG_STARFIGHTER_ENABLE_TITLE");
            }
            if(DialogVehicle.ChargeNumInfo.TextMax==null || DialogVehicle.ChargeNumInfo.TextNow==null){
                Debug.LogWarning("DialogVehicle.ChargeNumInfo is not assigned.");
            } else {
                DialogVehicle.ChargeNumInfo.TextMax.text = "/" + maxVehicleCharge.ToString();
                DialogVehicle.ChargeNumInfo.TextNow.text = nowVehicleCharge.ToString();
            }
            if(DialogVehicle.TextSallyNumTitle==null){
                Debug.LogWarning("DialogVehicle.TextSallyNumTitle is not assigned.");
            } else {
                DialogVehicle.TextSallyNumTitle.text = getLang("GUILD_WARSHIP_BATTLE_CAPS_LAUNCHED_STARFIGHTER_NUM");
            }
            if(DialogVehicle.SallyNumInfo.TextMax==null || DialogVehicle.SallyNumInfo.TextNow==null){
                Debug.LogWarning("DialogVehicle.SallyNumInfo is not assigned.");
            } else {
                DialogVehicle.SallyNumInfo.TextMax.text = "/" + maxSallyVehicle.ToString();
                DialogVehicle.SallyNumInfo.TextNow.text = nowSallyVehicle.ToString();
            }
            if(DialogVehicle.SallyButtonInfo.ButtonElement==null || DialogVehicle.SallyButtonInfo.TextButton==null || DialogVehicle.SallyButtonInfo.GameObjectDisable==null || DialogVehicle.SallyButtonInfo.GameObjectButton==null || DialogVehicle.SallyButtonInfo.GameObjectButton.GetComponent<Image>()==null){
                Debug.LogWarning("DialogVehicle.SallyNumInfo is not assigned.");
            } else {
                // The old sally/cancel handler is removed first. The button stays without a
                // handler until a row is selected below, or until the launched row preselects
                // itself.
                DialogVehicle.SallyButtonInfo.ButtonElement.onClick.RemoveAllListeners();
                if(isSallyVehicle){
                    DialogVehicle.SallyButtonInfo.GameObjectDisable.SetActive(false);
                    DialogVehicle.SallyButtonInfo.TextButton.text = getLang("GUILD_WARSHIP_BATTLE_CAPS_STARFIGHTER_ABORT_DISPATCH");
                } else {
                    DialogVehicle.SallyButtonInfo.GameObjectDisable.SetActive(true);
                    DialogVehicle.SallyButtonInfo.TextButton.text = getLang("GUILD_WARSHIP_BATTLE_CAPS_STARFIGHTER_IN_ACTION");                    
                }
            }

            // Destroys the row copies made by the previous call so the list does not grow each
            // time the dialog is refreshed.
            if(listResetVehicle.Count>0){
                foreach(GameObject item in listResetVehicle){
                    GameObject.Destroy(item);
                }
                listResetVehicle.Clear();
            }
            if(DialogVehicle.GameObjectLoopParent==null){
                Debug.LogWarning("DialogVehicle.GameObjectLoopParent is not assigned.");
            } else if(DialogVehicle.GameObjectLoopChild==null){
                Debug.LogWarning("DialogVehicle.GameObjectLoopChild is not assigned.");
            } else {
                // The template is activated so the Instantiate copies start active. It is hidden
                // again after the loop.
                DialogVehicle.GameObjectLoopChild.SetActive(true);
                // The list is built only when "my_hanger" exists and is an IList; anything else
                // logs a warning and leaves the list empty.
                if(!dictionary.Contains("my_hanger") || !(dictionary["my_hanger"] is IList)){
                    Debug.LogWarning("my_hanger is not exist in json or my_hanger is empty.");
                } else if(DialogVehicle.GameObjectImageVehicle==null || DialogVehicle.GameObjectListDisable==null || DialogVehicle.GameObjectEnforce==null || DialogVehicle.GameObjectSpecial==null || DialogVehicle.ImageVehicle == null || DialogVehicle.TextName==null || DialogVehicle.TextLevel==null || DialogVehicle.TextAtk==null || DialogVehicle.TextDef==null || DialogVehicle.TextAtkBase==null || DialogVehicle.TextDefBase==null || DialogVehicle.TextHp==null || DialogVehicle.TextEva==null){
                    Debug.LogWarning("Vehicle info is not assigned.");
                } else {
                    IList list = dictionary["my_hanger"] as IList;
                    foreach(var hanger in list){
                        // Entries that are not dictionaries are skipped without creating a row.
                        if(!(hanger is IDictionary)){
                            continue;
                        }
                        IDictionary hangerDict = hanger as IDictionary;
                        // if sally
                        if(isSallyVehicle){
                            // While a starfighter is launched, only the entry whose card_serial
                            // matches nowSallyVehicleSerial gets a row. Entries without
                            // card_serial are skipped too.
                            if(!hangerDict.Contains("card_serial") || nowSallyVehicleSerial != Convert.ToString(hangerDict["card_serial"])){
                                continue;
                            }
                        }
                        // These shared DialogVehicle texts are rewritten for every entry before
                        // the template is copied below. Any of them placed under
                        // GameObjectLoopChild is copied with this entry's values.
                        if(checkConteins(hangerDict, "name", false, false)){
                            DialogVehicle.TextName.text = Convert.ToString(hangerDict["name"]);
                        }
                        if(checkConteins(hangerDict, "level", false, false)){
                            DialogVehicle.TextLevel.text = "lvl." + Convert.ToString(hangerDict["level"]);
                        }
                        // "-" remains for every stat unless the entry is sally-able, so empty,
                        // destroyed and unusable slots show dashes.
                        string atk = "-";
                        string atk_base = "-";
                        string def = "-";
                        string def_base = "-";
                        string hp = "-";
                        string eva = "-";
                        bool is_enforce = false;
                        bool is_special = false;
                        if(hangerDict.Contains("is_enforce")){
                            is_enforce = Convert.ToBoolean(hangerDict["is_enforce"]);
                        }
                        if(hangerDict.Contains("is_special")){
                            is_special = Convert.ToBoolean(hangerDict["is_special"]);
                        }
                        // A missing or unreadable "type" leaves the default "empty", which marks
                        // the entry as a placeholder slot (is_dummy).
                        string vehicleType = "empty";
                        string vehicleThumb = string.Empty;
                        if(checkConteins(hangerDict, "type", false, false)){
                            vehicleType = Convert.ToString(hangerDict["type"]);
                        }
                        bool is_dummy = (vehicleType=="empty");
                        bool is_sally_able = false;
                        bool is_destroy = false;
                        if(hangerDict.Contains("is_sally_able")){
                            is_sally_able = Convert.ToBoolean(hangerDict["is_sally_able"]);
                        }
                        if(hangerDict.Contains("is_destroy")){
                            is_destroy = Convert.ToBoolean(hangerDict["is_destroy"]);
                        }
                        // set param
                        if(is_dummy){
                            // Placeholder, destroyed and unusable entries keep the disabled
                            // overlay. Only a sally-able entry reads its stats and clears the
                            // overlay.
                            DialogVehicle.GameObjectListDisable.SetActive(true);
                        } else if(is_destroy){
                            DialogVehicle.GameObjectListDisable.SetActive(true);
                        } else if(is_sally_able){
                            if(hangerDict.Contains("attack")){
                                atk = Convert.ToString(hangerDict["attack"]);
                            }
                            if(hangerDict.Contains("defence")){
                                def = Convert.ToString(hangerDict["defence"]);
                            }
                            if(hangerDict.Contains("attack_base")){
                                atk_base = Convert.ToString(hangerDict["attack_base"]);
                            }
                            if(hangerDict.Contains("defence_base")){
                                def_base = Convert.ToString(hangerDict["defence_base"]);
                            }
                            if(hangerDict.Contains("hp")){
                                hp = Convert.ToString(hangerDict["hp"]);
                            }
                            if(hangerDict.Contains("eva")){
                                eva = Convert.ToString(hangerDict["eva"]);
                            }
                            DialogVehicle.GameObjectListDisable.SetActive(false);
                        } else {
                            DialogVehicle.GameObjectListDisable.SetActive(true);
                        }
                        // The special and enforce markers follow the entry's flags, which default
                        // to false when the keys are absent.
                        DialogVehicle.GameObjectSpecial.SetActive(is_special);
                        DialogVehicle.GameObjectEnforce.SetActive(is_enforce);
                        DialogVehicle.TextAtk.text = atk;
                        DialogVehicle.TextDef.text = def;
                        // Base values are shown after a slash: attack "120" with attack_base "100"
                        // reads "120" and "/100".
                        DialogVehicle.TextAtkBase.text = "/" + atk_base;
                        DialogVehicle.TextDefBase.text = "/" + def_base;
                        DialogVehicle.TextHp.text = hp;
                        DialogVehicle.TextEva.text = eva;
                        // Attack at or above its base is tinted with vehicleStatuUpsColor: 120
                        // against 100 is tinted, while 90 against 100 stays white. Defence below
                        // follows the same rule.
                        if(Convert.ToInt32(hangerDict["attack"]) >= Convert.ToInt32(hangerDict["attack_base"])){
                            DialogVehicle.TextAtk.color = vehicleStatuUpsColor;
                        } else {
                            DialogVehicle.TextAtk.color = Color.white;
                        }
                        if(Convert.ToInt32(hangerDict["defence"]) >= Convert.ToInt32(hangerDict["defence_base"])){
                            DialogVehicle.TextDef.color = vehicleStatuUpsColor;
                        } else {
                            DialogVehicle.TextDef.color = Color.white;
                        }
                        // set vehicle list
                        Transform item = Instantiate(DialogVehicle.GameObjectLoopChild).transform;
                        // After reparenting, scale and position are reset to the parent's local
                        // origin so the copy takes the layout's size and place.
                        item.SetParent(DialogVehicle.GameObjectLoopParent.transform);
                        item.localScale = Vector3.one;
                        item.localPosition = Vector3.zero;
                        if(!is_dummy){
                            // The thumbnail path is read only for real vehicles; it stays empty
                            // when "thumb" is absent.
                            if(checkConteins(hangerDict, "thumb", false, false)){
                                vehicleThumb = Convert.ToString(hangerDict["thumb"]);
                            }
                            Debug.LogWarning(vehicleThumb);
                            Image image = null;
                            // Looks for a direct child named "ThumbWrapper" and then its child
                            // "Thumb". If either is missing, image stays null when passed on.
                            foreach(Transform child in item){
                                if (child.name == "ThumbWrapper") { 
                                    foreach(Transform child2 in child){
                                        if (child2.name == "Thumb") { 
                                            image = child2.GetComponent<Image>();
                                            break;
                                        }
                                    }
                                    break;
                                }
                            }
                            // The image is loaded by the setImage coroutine, which runs on this
                            // MonoBehaviour after this method returns.
                            StartCoroutine(setImage(image, vehicleThumb));
                        } else {
                            // Placeholder rows hide their thumbnail area instead of loading an
                            // image.
                            foreach(Transform child in item){
                                if (child.name == "ThumbWrapper") { 
                                    child.gameObject.SetActive(false);
                                    break;
                                }
                            }
                        }
                        // Every copy is recorded, so the next call destroys it at its start.
                        listResetVehicle.Add(item.gameObject);
                        if(is_dummy){
                            // Placeholder rows are tinted gray and get no Button, so tapping them
                            // does nothing.
                            if(item.gameObject.GetComponent<Image>()!=null){
                                item.gameObject.GetComponent<Image>().color = Color.gray;
                            }
                        } else {
                            // Every non-placeholder row gets a Button, which the branches below
                            // fetch again with GetComponent.
                            item.gameObject.gameObject.AddComponent<Button>();
                            if(is_destroy){
                                // A destroyed starfighter's row opens a common dialog saying it
                                // was destroyed.
                                if(!setCommonDialogOpen(item.gameObject.GetComponent<Button>(), getLang("GUILD_WARSHIP_BATTLE_CAMEL_STARFIGHTER_IN_ACTION"), getLang("GUILD_WARSHIP_BATTLE_TXT_STARFIGHTER_DESTROYED"))){
                                    Debug.LogWarning("setCommonDialogOpen failed.");
                                }
                            } else if(is_sally_able){
                                // With a starfighter launched, the single matching row is selected
                                // at once: its id becomes targetHangerId and the sally button is
                                // wired to cancel.
                                if(isSallyVehicle){
                                    if(checkConteins(hangerDict, "hanger_id", false, false)){
                                        targetHangerId = Convert.ToString(hangerDict["hanger_id"]);
                                    }
                                    // The row is highlighted by its sibling index under
                                    // GameObjectLoopParent.
                                    if(!setTargetVehicle(item.GetSiblingIndex())){
                                        Debug.LogWarning("setVehicleTarget failed.");
                                    }
                                    DialogVehicle.SallyButtonInfo.ButtonElement.onClick.RemoveAllListeners();
                                    DialogVehicle.SallyButtonInfo.GameObjectDisable.SetActive(false);
                                    DialogVehicle.SallyButtonInfo.ButtonElement.onClick.AddListener(delegate () {
                                        USnd.AudioManager.Play("se_sys_menu_entr");
                                        // Posts the stored hanger id to sally_cancel, clears the
                                        // shared post data, then hides the dialog.
                                        postDataDict.Add("hanger_id", targetHangerId);
                                        applyData("api/guild/event/warship_combat/sally_cancel", postDataDict, true);
                                        postDataDict.Clear();
                                        DialogVehicle.BaseInfo.gameObjectElement.SetActive(false);
                                    });
                                } else {
                                    // Otherwise tapping a row selects it. The closure reads this
                                    // iteration's hangerDict, stores its hanger_id, highlights the
                                    // row, and enables and rewires the sally button.
                                    item.gameObject.GetComponent<Button>().onClick.AddListener(delegate () {
                                        USnd.AudioManager.Play("se_sys_tap");
                                        if(checkConteins(hangerDict, "hanger_id", false, false)){
                                            targetHangerId = Convert.ToString(hangerDict["hanger_id"]);
                                        }
                                        if(!setTargetVehicle(item.GetSiblingIndex())){
                                            Debug.LogWarning("setVehicleTarget failed.");
                                        }
                                        DialogVehicle.SallyButtonInfo.ButtonElement.onClick.RemoveAllListeners();
                                        DialogVehicle.SallyButtonInfo.GameObjectDisable.SetActive(false);
                                        DialogVehicle.SallyButtonInfo.ButtonElement.onClick.AddListener(delegate () {
                                            USnd.AudioManager.Play("se_guild_redbutton");
                                            postDataDict.Add("hanger_id", targetHangerId);
                                            // isSallyVehicle is read when the button is clicked,
                                            // not when the row was tapped.
                                            if(isSallyVehicle){
                                                applyData("api/guild/event/warship_combat/sally_cancel", postDataDict, true);
                                            } else {
                                                applyData("api/guild/event/warship_combat/sally", postDataDict, true);
                                            }
                                            postDataDict.Clear();
                                            DialogVehicle.BaseInfo.gameObjectElement.SetActive(false);
                                        });
                                    });
                                }
                            } else {
                                // A row that is neither destroyed nor sally-able opens a common
                                // dialog saying it cannot be used in space.
                                if(!setCommonDialogOpen(item.gameObject.GetComponent<Button>(), getLang("GUILD_WARSHIP_BATTLE_CAMEL_STARFIGHTER_IN_ACTION"), getLang("GUILD_WARSHIP_BATTLE_TXT_STARFIGHTER_CANT_USE_IN_SPACE"))){
                                    Debug.LogWarning("setCommonDialogOpen failed.");
                                }
                            }
                        }
                    }
                    // The template is hidden again so only the copies appear in the list.
                    DialogVehicle.GameObjectLoopChild.SetActive(false);
                }
            }
            if(DialogVehicle.RoleButtonInfo.TextButton==null || DialogVehicle.RoleButtonInfo.ButtonElement==null){
                Debug.LogWarning("DialogVehicle.RoleButtonInfo is not assigned.");
            } else {
                DialogVehicle.RoleButtonInfo.TextButton.text = getLang("LEGION_ROLE_TITLE_CAMEL_LEGION_ROLES");
                // The delegate handed to setDialogOpen calls setRoleDialogInfo with the key
                // "SallyVehicle".
                if(!setDialogOpen(DialogVehicle.RoleButtonInfo.ButtonElement, DialogRole.BaseInfo, delegate () {
                    if(!setRoleDialogInfo("SallyVehicle")){
                        Debug.LogWarning("SallyVehicle setRoleDialogInfo is failed.");
                    }
                })){
                    Debug.LogWarning("DialogVehicle setDialogOpen failed.");
                }
            }
            if(DialogVehicle.HangerButtonInfo.TextButton==null || DialogVehicle.HangerButtonInfo.ButtonElement==null){
                Debug.LogWarning("DialogVehicle.HangerButtonInfo is not assigned.");
            } else {
                DialogVehicle.HangerButtonInfo.TextButton.text = getLang("CAPS_HANGAR");
                DialogVehicle.HangerButtonInfo.ButtonElement.onClick.RemoveAllListeners();
                DialogVehicle.HangerButtonInfo.ButtonElement.onClick.AddListener(delegate () {
                    USnd.AudioManager.Play("se_sys_menu_entr");
                    // Leaves the battle screen for the hangar list, passing from=warship_battle in
                    // the query string.
                    Jalvabex.Controllers.Controller.LoadUrl(Jalvabex.Core.NetworkManager.GetUri("treasure/hanger/list?from=warship_battle"), null, true);
                });
            }
            // As in the boarding dialog, only the bool result of setDialogClose is checked, and
            // false is only logged.
            if(!setDialogClose(DialogVehicle.BaseInfo, false)){
                Debug.LogWarning("DialogVehicle setDialogClose failed.");
            }
        }
        
        /// <summary>
        /// In a single pass over the list rows, resets any row in vehicleSelectedColor to white and
        /// gives that colour to the row at the given sibling index. Rows without an Image are
        /// ignored. For example, with row 1 highlighted and index 3, row 1 turns white and row 3 is
        /// highlighted. Gray placeholder rows are left as they are. The method returns true on
        /// every path.
        /// </summary>
        private bool setTargetVehicle (int index){
            foreach(Transform child in DialogVehicle.GameObjectLoopParent.transform){
                if(child.GetComponent<Image>()!=null){
                    if(child.GetComponent<Image>().color==WarshipCombat.vehicleSelectedColor){
                        child.GetComponent<Image>().color = Color.white;
                    }
                    if(child.GetSiblingIndex()==index){
                        child.GetComponent<Image>().color = WarshipCombat.vehicleSelectedColor;
                    }
                }
            }
            return true;
        }
    }
}
