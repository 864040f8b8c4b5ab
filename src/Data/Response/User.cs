/*
 * Holds a user record with identity, contact, visibility, location, subscription and verification
 * fields.
 */
using System;
using System.Collections.Generic;

namespace Data.Response
{
    public class User
    {
        public int id;
        public string name;
        public string surname;
        public string fullname_user;
        public string fullname;
        public string user_name;
        public string gender;
        public int country_id;
        public int city_id;
        public string date_of_birth;
        public string phone;
        public int phone_visibility;
        public bool online_offline;
        public string email_visibility;
        public string activity_visibility;
        /// <summary>
        /// Under name-based JSON mapping, this spelling is what ties the field to its key, so it
        /// must stay as it is.
        /// </summary>
        public string fingerptint_visibility;
        public string email;
        public string user_type;
        public string address;

        public List<string> image;

        /// <summary>
        /// Nullable, so a missing or null date stays null instead of becoming DateTime.MinValue.
        /// </summary>
        public DateTime? email_verified_at;
        public int radius;
        public string rating;
        public string coordinates;
        public int location_visibility;
        public string player_id;
        public string settings;
        public int available_req_count;
        public string destination_coefficient;
        public int subscription;
        public string company_name;
        public string description;
        public DateTime? subscription_exp;
        public string profession;
        public DateTime created_at;
        public DateTime updated_at;
        public DateTime? phone_verified_at;
        public string phone_verification_code;
        public string phone_verification_token;
        /// <summary>
        /// Typed as object, these take whatever shape the deserializer produces for the incoming
        /// value.
        /// </summary>
        public object last_activity;
        public object social_login_type;
        public object social_login_id;
    }
}
