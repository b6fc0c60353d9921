-- Prosody, the XMPP server of 004's chat jobs here (started by start.sh beside this file): host "127.0.0.1" (004 takes
-- the chat domain from the OneHub server's host, which is 127.0.0.1 here) on 127.0.0.1:5222 with STARTTLS required,
-- group chat rooms on chatrooms.127.0.0.1. Users sign in with their OneHub access token (mod_auth_onehub) or password.
-- Data, certificate (xmpp.crt, xmpp.key) and log live in $PROSODY_DATA; $PROSODY_MODULES is this folder.
run_as_root = true
data_path = ENV_PROSODY_DATA
log = { info = ENV_PROSODY_DATA .. "/prosody.log" }
plugin_paths = { ENV_PROSODY_MODULES }
certificates = ENV_PROSODY_DATA
ssl = { certificate = ENV_PROSODY_DATA .. "/xmpp.crt"; key = ENV_PROSODY_DATA .. "/xmpp.key" }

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
authentication = "onehub"
storage = "internal"
archive_expires_after = "never"
groups_file = "sharedgroups.txt"

VirtualHost "127.0.0.1"

Component "chatrooms.127.0.0.1" "muc"
