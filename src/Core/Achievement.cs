/*
 * Unlocks platform achievements through EasyMobile's GameServices, each by a fixed identifier
 * string. The count-based methods compare a running total against fixed thresholds and, on every
 * call, unlock each tier the total has reached, not only the newly reached one. Calling them again
 * with the same total repeats those unlock calls. The upgrade methods unlock once a count reaches
 * the matching PlayerProfile maximum.
 */
using UnityEngine;
using EasyMobile;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.Advertisements;

namespace Core {
    public static class Achievement {
        /// <summary>
        /// The three single-event unlocks have no condition and call the service every time they
        /// run.
        /// </summary>
        public static void Unlock_HelloWorld() {
            EasyMobile.GameServices.UnlockAchievement("achievement_hello_world");            
        }

        public static void Unlock_GottaGoFast() {
            EasyMobile.GameServices.UnlockAchievement("achievement_gotta_go_fast");            
        }
      
        public static void Unlock_HopHopRescued() {
            EasyMobile.GameServices.UnlockAchievement("achievement_hop_hop_rescued");            
        }

        /// <summary>
        /// Unlocks only when the count has fallen to zero or below; positive counts do nothing.
        /// </summary>
        public static void Unlock_Hop_Achievements(int count) {
            if (count <= 0) {
                EasyMobile.GameServices.UnlockAchievement("achievement_hop_bottom");
            }
        }

        /// <summary>
        /// Thresholds are cumulative: a count of 25 unlocks the 1, 10 and 20 tiers, and 200 or more
        /// unlocks all six.
        /// </summary>
        public static void Unlock_Attack_Achievements(int count) {
            if (count >= 1) {
                EasyMobile.GameServices.UnlockAchievement("achievement_successful_attack");
            } 
            if (count >= 10) {
                EasyMobile.GameServices.UnlockAchievement("achievement_10_successful_attack");
            } 
            if (count >= 20) {
                EasyMobile.GameServices.UnlockAchievement("achievement_20_successful_attack");
            } 
            if (count >= 50) {
                EasyMobile.GameServices.UnlockAchievement("achievement_50_successful_attack");
            } 
            if (count >= 100) {
                EasyMobile.GameServices.UnlockAchievement("achievement_100_successful_attack");
            } 
            if (count >= 200) {
                EasyMobile.GameServices.UnlockAchievement("achievement_200_successful_attack");
            } 
        }

        /// <summary>
        /// This method and the three after it unlock their maxed-out achievement once the upgrade
        /// count reaches the PlayerProfile cap for that upgrade; lower counts do nothing.
        /// </summary>
        public static void Unlock_FoxUpgradeAchievements(int count) {
            if (count >= PlayerProfile.MaxUnlockedFox) {
                EasyMobile.GameServices.UnlockAchievement("achievement_maxed_out_fox");
            }
        }

        public static void Unlock_SpikesUpgradeAchievements(int count) {
            if (count >= PlayerProfile.MaxUnlockedSpikes) {
                EasyMobile.GameServices.UnlockAchievement("achievement_maxed_out_spikes");
            }
        }

        public static void Unlock_SizeUpgradeAchievements(int count) {
            if (count >= PlayerProfile.MaxUnlockedSize) {
                EasyMobile.GameServices.UnlockAchievement("achievement_maxed_out_board_size");
            }
        }

        public static void Unlock_OnlineSlotsUpgradeAchievements(int count) {
            if (count >= PlayerProfile.MaxUnlockedOnlineSlots) {
                EasyMobile.GameServices.UnlockAchievement("achievement_maxed_out_defending_slots");
            }
        }

        /// <summary>
        /// Same ladder as Unlock_Attack_Achievements, at 1, 10, 20, 50, 100 and 200 successful
        /// defends.
        /// </summary>
        public static void Unlock_Defend_Achievements(int count) {
            if (count >= 1) {
                EasyMobile.GameServices.UnlockAchievement("achievement_successful_defends");
            } 
            if (count >= 10) {
                EasyMobile.GameServices.UnlockAchievement("achievement_10_successful_defends");
            } 
            if (count >= 20) {
                EasyMobile.GameServices.UnlockAchievement("achievement_20_successful_defends");
            } 
            if (count >= 50) {
                EasyMobile.GameServices.UnlockAchievement("achievement_50_successful_defends");
            } 
            if (count >= 100) {
                EasyMobile.GameServices.UnlockAchievement("achievement_100_successful_defends");
            } 
            if (count >= 200) {
                EasyMobile.GameServices.UnlockAchievement("achievement_200_successful_defends");
            } 
        }
    }
}
