-- Prosody, the XMPP server of 004's chat jobs here (started by start.sh beside this file): host "localhost" on
-- 127.0.0.1:5222 with STARTTLS required, group chat rooms on chatrooms.localhost. Data, certificate (localhost.crt,
-- localhost.key) and log live in $PROSODY_DATA; $PROSODY_MODULES is this folder.
run_as_root = true
data_path = ENV_PROSODY_DATA
log = { info = ENV_PROSODY_DATA .. "/prosody.log" }
plugin_paths = { ENV_PROSODY_MODULES }
certificates = ENV_PROSODY_DATA

interfaces = { "127.0.0.1" }
c2s_ports = { 5222 }
modules_disabled = { "s2s" }
modules_enabled = {
	"roster"; "saslauth"; "tls"; "disco"; "ping";
	"groups";   -- roster entries and groups from sharedgroups.txt
	"carbons";  -- copies of one's messages to one's other clients
	"mam";      -- stores each user's one-to-one messages
	"archive_collections"; -- answers 004's history requests (XEP-0136) from those
}
authentication = "internal_hashed"
storage = "internal"
archive_expires_after = "never"
groups_file = "sharedgroups.txt"

VirtualHost "localhost"

Component "chatrooms.localhost" "muc"
