#!/usr/bin/env bash
# Serves the Mobile Access web app at http://127.0.0.1:${PORT:-8080}/ with Debian's nginx and
# fastcgi-mono-server4, over the runtime stand-in. Build first (dotnet build Program.sln).
set -euo pipefail
site=$(cd "$(dirname "$0")" && pwd)
port=${PORT:-8080}
fcgi=${FCGI_PORT:-9000}
run=$(mktemp -d)
cat > "$run/nginx.conf" <<CONF
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
  access_log off;
  client_body_temp_path $run;
  fastcgi_temp_path $run;
  server {
    listen 127.0.0.1:$port;
    root $site;
    location ~ ^/(bin|obj)/ { return 404; }
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass 127.0.0.1:$fcgi;
    }
  }
}
CONF
# ASP.NET shadow-copies bin/, so the native stand-in is found through LD_LIBRARY_PATH.
export LD_LIBRARY_PATH="$site/bin" MONO_IOMAP=all
export STUDIO_PROJECT="${STUDIO_PROJECT:-$site/../stubs/StudioToolkit/project}"
fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$fcgi &
trap 'kill $! 2>/dev/null' EXIT
nginx -c "$run/nginx.conf" -g 'daemon off;'
